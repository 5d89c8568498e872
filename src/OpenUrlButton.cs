/*
 * Opens the serialized URL through Application.OpenURL when the attached Button is clicked;
 * RequireComponent ensures that Button exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OpenUrlButton : MonoBehaviour
{
    [SerializeField]
    private string url = default;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Application.OpenURL(url);
    }
}
