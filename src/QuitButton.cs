/*
 * Makes the attached Button quit the application when clicked, wiring the listener in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class QuitButton : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private static void OnClick()
    {
        Application.Quit();
    }
}
