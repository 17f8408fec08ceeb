using UnityEngine;

/// <summary>
/// Hands a released touch to the handlers on this object as Unity messages: "On" + name + "TouchUp" for each
/// active texture under it, else OnTouchUp with the touched world point.
/// </summary>
public class TouchController : MonoBehaviour
{
    void Update()
    {
        if (!Input.GetMouseButtonUp(0))
        {
            return;
        }

        bool onTexture = false;
        foreach (GUITexture texture in FindObjectsOfType<GUITexture>())
        {
            if (texture.HitTest(Input.mousePosition))
            {
                onTexture = true;
                SendMessage("On" + texture.gameObject.name + "TouchUp", SendMessageOptions.DontRequireReceiver);
            }
        }

        if (!onTexture)
        {
            SendMessage("OnTouchUp", Camera.main.ScreenToWorldPoint(Input.mousePosition), SendMessageOptions.DontRequireReceiver);
        }
    }
}
