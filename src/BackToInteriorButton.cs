/*
 * Hooks the attached Button's click so it loads the HomeInterior_Art scene, registering once in
 * Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackToInteriorButton : MonoBehaviour
{
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(onClick);
    }
    
    public void onClick()
    {
        SceneManager.LoadScene("HomeInterior_Art");
    }
}
