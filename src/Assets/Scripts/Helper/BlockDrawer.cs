using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Marks a level's block masks for the editor's grid drawer.
    /// </summary>
    public class BlockDrawer : PropertyAttribute
    {
    }
}
