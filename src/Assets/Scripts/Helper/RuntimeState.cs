using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// One-finger state: moving the finger pans the camera, a second finger starts a pinch.
    /// </summary>
    public class RuntimeState : IInputState
    {
        readonly Camera camera;
        Vector2 position;
        bool hasPosition;

        public RuntimeState(Camera camera, bool hasMoved)
        {
            this.camera = camera;
            HasMoved = hasMoved;
        }

        public void Initialize()
        {
            hasPosition = false;
        }

        public void OnFirstTouchDown(Vector2 pos, IInputStateCallback callback)
        {
            position = pos;
            hasPosition = true;
            HasMoved = false;
        }

        public void OnFirstTouchUp(Vector2 pos, IInputStateCallback callback)
        {
            hasPosition = false;
        }

        public void OnFirstTouchMove(Vector2 pos, IInputStateCallback callback)
        {
            // A finger left over from a pinch has no start point yet; it pans from its next move.
            if (hasPosition)
            {
                // Screen pixels to world units at the current zoom; the view follows the finger.
                var unitsPerPixel = 2 * camera.orthographicSize / camera.GetComponent<tk2dCamera>().ZoomFactor / Screen.height;
                var delta = (position - pos) * unitsPerPixel;
                callback.CameraHelper.TryMoveOrtho(camera.transform.position, delta);
                HasMoved = true;
            }
            position = pos;
            hasPosition = true;
        }

        public void OnSecondTouchDown(Vector2 pos, IInputStateCallback callback)
        {
            // A finger left over from a pinch that has not moved yet has no known place here; it
            // is read from Input, so the pinch does not start from a wrong distance.
            var first = hasPosition ? position : Input.GetTouch(0).position;
            callback.SetState(new ZoomTouchState(first, pos, camera));
        }

        public void OnSecondTouchMove(Vector2 pos, IInputStateCallback callback)
        {
            // Only a finger left over from a pinch whose first finger was lifted in the same frame
            // moves here; it becomes the first finger and pans from the next frame on.
            position = pos;
            hasPosition = true;
        }

        public void OnSecondTouchUp(Vector2 pos, IInputStateCallback callback)
        {
            hasPosition = false;
        }

        public void Dispose()
        {
            hasPosition = false;
        }

        public bool HasMoved { get; set; }
    }
}
