using UnityEngine;

/// <summary>
/// Empty component with no data or behaviour.
/// </summary>
public class NotificationData : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
