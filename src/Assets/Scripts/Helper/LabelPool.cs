using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Fixed-size pool of message labels shown over the board: floating labels whose sprite is left
    /// blank. Initialize must run before any ShowMessage or HideAll.
    /// </summary>
    public class LabelPool : SpriteLabelPool
    {
        public void ShowMessage(GameObject anchor, Vector3 localPosition, string text, float scaleFrom, float scaleTo, float tweenTime, TextAnchor textAnchor)
        {
            Show(anchor, localPosition, text, string.Empty, scaleFrom, scaleTo, tweenTime, textAnchor);
        }
    }
}
