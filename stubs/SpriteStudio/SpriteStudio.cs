// Stand-in for the SpriteStudio 5 player: the draw manager, control prefab and root that plays an animation and ends it.
using UnityEngine;

public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
}

public class Script_SpriteStudio_ControlPrefab : MonoBehaviour
{
    [System.NonSerialized]
    public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;
}

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle { NO_CHANGE }

    // Called when play ends; returning false destroys the animation's object.
    [System.NonSerialized]
    public Library_SpriteStudio.FunctionCallBackPlayEnd FunctionPlayEnd;

    const int FramesPerPlay = 30;

    // Nothing is drawn here: one play lasts FramesPerPlay frames, then play ends.
    public bool AnimationPlay(int No, int TimesPlay, int FrameInitial, float RateTime, PlayStyle KindStylePlay,
        string LabelStart, int FrameOffsetStart, string LabelEnd, int FrameOffsetEnd)
    {
        if (TimesPlay <= 0) return true; // plays forever
        GameObject control = gameObject;
        for (Transform t = transform; t != null; t = t.parent)
            if (t.gameObject.GetComponent<Script_SpriteStudio_ControlPrefab>() != null) { control = t.gameObject; break; }
        Player.Later(FramesPerPlay * TimesPlay, () =>
        {
            if (this == null || FunctionPlayEnd == null) return;
            if (!FunctionPlayEnd(this, control) && control != null) Destroy(control);
        });
        return true;
    }
}

public static class Library_SpriteStudio
{
    public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl);

    public static class Utility
    {
        public static class Parts
        {
            public static Script_SpriteStudio_Root RootGetChild(GameObject GameObjectParent)
            {
                return GameObjectParent.GetComponentInChildren<Script_SpriteStudio_Root>();
            }
        }
    }
}
