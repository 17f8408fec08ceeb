/*
 * Scales GUI rectangles and font sizes laid out for a 640 by 1136 reference screen to the current
 * screen size.
 */
using UnityEngine;

public class Android 
{
    private static Rect Resize(Rect orig)
    {
        Rect newSize = orig;

        newSize.x = Screen.width * orig.x / 640;
        newSize.y = Screen.height * orig.y / 1136;
        newSize.width = Screen.width * orig.width / 640;
        newSize.height = Screen.height * orig.height / 1136;

        return newSize;
    }

    public static void ResizeGUITexture(GUITexture guiTexture)
    {
        guiTexture.pixelInset = Resize(guiTexture.pixelInset);
    }

    public static void ResizeGUIText(GUIText guiText)
    {
        // Integer division truncates: size 40 on a 1920-high screen gives 76800 / 1136 = 67.
        guiText.fontSize = guiText.fontSize * Screen.height / 1136;
    }
}
