/*
 * Keeps the object's world yaw and tilts it 90 degrees about X, on Awake and on enable during
 * play.
 */
using UnityEngine;

public class DecalLayFlat : MonoBehaviour
{
    private void Awake()
    {
        Flatten();
    }
    
    private void OnEnable()
    {
        if (!Application.isPlaying) return;
        Flatten();
    }
    void Flatten()
    {
        float y = transform.rotation.eulerAngles.y; 
        transform.rotation = Quaternion.Euler(90f, y, 0f);
    }
}
