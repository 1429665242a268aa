/*
 * Two scene components: one keeps a level map's roots, button prefab, selection object and level
 * descriptors, the other holds only a descriptor array.
 */
namespace Assets.Scripts.Model
{
    using UnityEngine;
    
    public class MapLevelModel : MonoBehaviour
    {
        #region Public variables

        public GameObject CompletedRoot;

        public GameObject IncompletedRoot;

        public GameObject ButtonPrefab;

        public GameObject LevelSelection;

        public MapLevelDescriptor[] Content;

        #endregion
    }

    public class MapModel : MonoBehaviour
    {
        #region Public variables

        public MapLevelDescriptor[] Content;

        #endregion
    }
}
