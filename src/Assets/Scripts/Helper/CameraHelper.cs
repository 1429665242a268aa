using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Pans and pinch-zooms the orthographic camera it sits on. Touches are read each frame and
    /// handed to the current input state; the view is kept inside the world rectangle from MinX to
    /// MaxX and MinY to MaxY.
    /// </summary>
    public class CameraHelper : MonoBehaviour, IInputStateCallback
    {
        public float MinZoom = 1f;
        public float MaxZoom = 2f;
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;

        IInputState state;
        Camera cachedCamera;
        tk2dCamera tk2dCamera;

        void Awake()
        {
            cachedCamera = GetComponent<Camera>();
            tk2dCamera = GetComponent<tk2dCamera>();
            SetState(new RuntimeState(cachedCamera, false));
        }

        CameraHelper IInputStateCallback.CameraHelper
        {
            get { return this; }
        }

        public void SetState(IInputState state)
        {
            if (this.state != null)
                this.state.Dispose();
            this.state = state;
            state.Initialize();
        }

        /// <summary>
        /// Moves the camera from position by delta, then clamps it so the view, shrunk by the zoom
        /// factor, stays inside the rectangle; a view wider than the rectangle is centred on it.
        /// </summary>
        public void TryMoveOrtho(Vector3 position, Vector3 delta)
        {
            var halfHeight = cachedCamera.orthographicSize / tk2dCamera.ZoomFactor;
            var halfWidth = halfHeight * Screen.width / Screen.height;
            var target = position + delta;
            target.x = Clamp(target.x, MinX + halfWidth, MaxX - halfWidth);
            target.y = Clamp(target.y, MinY + halfHeight, MaxY - halfHeight);
            transform.position = target;
        }

        static float Clamp(float value, float min, float max)
        {
            return min > max ? (min + max) / 2 : Mathf.Clamp(value, min, max);
        }

        void Update()
        {
            // The first two touches drive the state; a lifted first finger makes the other one first.
            for (int i = 0; i < Input.touchCount && i < 2; i++)
            {
                var touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        if (i == 0) state.OnFirstTouchDown(touch.position, this);
                        else state.OnSecondTouchDown(touch.position, this);
                        break;
                    case TouchPhase.Moved:
                        if (i == 0) state.OnFirstTouchMove(touch.position, this);
                        else state.OnSecondTouchMove(touch.position, this);
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        if (i == 0) state.OnFirstTouchUp(touch.position, this);
                        else state.OnSecondTouchUp(touch.position, this);
                        break;
                }
            }
        }
    }
}
