/*
 * Touch input is handled as swappable states: each state gets down, move and up events with a
 * position for a first and second touch, and can replace the active state through the callback's
 * SetState.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
	public interface IInputState
	{
		void Initialize();
		void OnFirstTouchDown(Vector2 pos, IInputStateCallback callback);
		void OnFirstTouchUp(Vector2 pos, IInputStateCallback callback);
		void OnFirstTouchMove(Vector2 pos, IInputStateCallback callback);
		void OnSecondTouchDown(Vector2 pos, IInputStateCallback callback);
		void OnSecondTouchMove(Vector2 pos, IInputStateCallback callback);
		void OnSecondTouchUp(Vector2 pos, IInputStateCallback callback);
		void Dispose();

		bool HasMoved { get; set; } 
	}

	public interface IInputStateCallback
	{
		CameraHelper CameraHelper { get; }
		void SetState(IInputState state);
	}
}
