/*
 * Input state for a two-finger pinch that zooms the tk2d camera. It stores both touch points and
 * the distance between them, and on each touch down or move it sets the zoom from how much that
 * distance has changed, relative to the zoom captured at construction. Lifting either finger hands
 * control to a new RuntimeState along with HasMoved.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class ZoomTouchState : IInputState
    {
        Vector2 position1;
        Vector2 position2;
        float initialDistance;
        readonly Camera camera;
        readonly tk2dCamera tk2dCamera;
        readonly float initialZoomFactor;

        public ZoomTouchState(Vector2 position1, Vector2 position2, Camera camera)
        {
            this.position1 = position1;
            this.position2 = position2;
            this.initialDistance = Vector2.Distance(position1, position2);
            this.camera = camera;
            this.tk2dCamera = camera.GetComponent<tk2dCamera>();
            this.initialZoomFactor = camera.GetComponent<tk2dCamera>().ZoomFactor;
        }

        public void Initialize()
        {
            
        }

        public void OnFirstTouchDown(Vector2 pos, IInputStateCallback callback)
        {
            position1 = pos;
            initialDistance = Vector2.Distance(position1, position2);
            ProcessMove(callback);
        }

        public void OnFirstTouchUp(Vector2 pos, IInputStateCallback callback)
        {
            callback.SetState(new RuntimeState(camera, HasMoved));
        }

        public void OnFirstTouchMove(Vector2 pos, IInputStateCallback callback)
        {
            position1 = pos;
            ProcessMove(callback);
        }

        public void OnSecondTouchDown(Vector2 pos, IInputStateCallback callback)
        {
            position2 = pos;
            // Resetting the reference distance makes the difference zero, so the zoom goes back to
            // the value captured in the constructor.
            initialDistance = Vector2.Distance(position1, position2);
            ProcessMove(callback);
        }

        public void OnSecondTouchMove(Vector2 pos, IInputStateCallback callback)
        {
            position2 = pos;
            ProcessMove(callback);
        }

        public void OnSecondTouchUp(Vector2 pos, IInputStateCallback callback)
        {
            callback.SetState(new RuntimeState(camera, HasMoved));
        }

        public void Dispose()
        {
            
        }

        public bool HasMoved { get; set; }

        void ProcessMove(IInputStateCallback callback)
        {
            var distance = Vector2.Distance(position1, position2);
            // Set once the fingers are more than 25 units apart and never cleared within this
            // state.
            if (distance > 25)
                HasMoved = true;
            var difference = distance - initialDistance;
            var cameraHelper = callback.CameraHelper;
            // Every 200 units of change in finger spread shifts the zoom by 1: spreading from 100
            // to 300 adds 1 to the starting zoom, then the result is clamped to the helper's
            // MinZoom to MaxZoom.
            tk2dCamera.ZoomFactor = Mathf.Clamp(initialZoomFactor + difference / 200, callback.CameraHelper.MinZoom, callback.CameraHelper.MaxZoom);
            cameraHelper.TryMoveOrtho(camera.transform.position, Vector3.zero);
        }
    }
}
