/*
 * Plain Unity component holding an initial sprite object and five integers set in the inspector,
 * with no logic of its own.
 */
namespace Assets.Scripts.Model
{
    using UnityEngine;

    public class Ground : MonoBehaviour
    {
        public GameObject InitialSprite;
        public int       X1;
        public int       X2;
        public int       Y1;
        public int       Y2;
        public int       Split;
    }
}
