/*
 * The player's keyboard and pointer, read from Unity's Input once a frame. Keys: ButtonPressed on
 * a press and ButtonReleased on a release (number keys carry their digit in alpha and also raise
 * ButtonAlphaReleased); a hotkey's callback runs on its key's press. Pointer (left button):
 * PointerHoldStart on the press, PointerHoldEnd on the release, and PointerClicked when the release
 * follows the press quickly and near where it started; the right button raises MouseRightClick.
 * Pointer events carry the pointer position and what the player camera's ray through it hits.
 * GetMove and GetRotate give the movement and look axes; PressedKey holds the modifier keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
	public class InputManager : Singleton
	{
		/// <summary>
		/// Longest press, in seconds, and farthest pointer travel, in pixels, that still make a
		/// click.
		/// </summary>
		private const float clickTime_ = 0.3f;
		private const float clickDistance_ = 20f;

		private static readonly KeyCode[] keys_ = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
			.Where(k => k != KeyCode.None && (k < KeyCode.Mouse0 || k > KeyCode.Mouse6)).ToArray();

		private readonly Dictionary<KeyCode, EventDelegate.Callback> hotkeys_ = new Dictionary<KeyCode, EventDelegate.Callback>();
		private UnityEvent unityEvent_;
		private CameraManager cameraManager_;
		private float pointerDownTime_;
		private Vector2 pointerDownPosition_;
		private bool pointerDown_;

		public event EventHandler<InputEventArgs> ButtonPressed;
		public event EventHandler<InputEventArgs> ButtonReleased;
		public event EventHandler<InputEventArgs> ButtonAlphaReleased;
		public event EventHandler<InputEventArgs> PointerClicked;
		public event EventHandler<InputEventArgs> PointerHoldStart;
		public event EventHandler<InputEventArgs> PointerHoldEnd;
		public event EventHandler<InputEventArgs> MouseRightClick;

		public bool Space { get { return PressedKey.Space; } }
		public bool Shift { get { return PressedKey.Shift; } }
		public Vector2 PointerPosition { get; private set; }

		/// <summary>
		/// The screen point the player aims at.
		/// </summary>
		public Vector3 Target { get { return PointerPosition; } }

		public override void Init()
		{
			SingletonManager.Get(out unityEvent_);
			SingletonManager.TryGet(out cameraManager_);
			unityEvent_.Subscribe(UnityEventType.Update, Update);
		}

		public override void Dispose()
		{
			unityEvent_.Unsubscribe(UnityEventType.Update, Update);
		}

		public void AddHotkey(KeyCode key, EventDelegate.Callback action)
		{
			EventDelegate.Callback callbacks;
			hotkeys_.TryGetValue(key, out callbacks);
			hotkeys_[key] = callbacks + action;
		}

		public Vector2 GetMove()
		{
			return Vector2.ClampMagnitude(new Vector2(Input.GetAxis(InputAxisName.HORIZONTAL), Input.GetAxis(InputAxisName.VERTICAL)), 1f);
		}

		public Vector2 GetRotate()
		{
			return new Vector2(Input.GetAxis(InputAxisName.MOUSE_X), Input.GetAxis(InputAxisName.MOUSE_Y));
		}

		private void Update()
		{
			// A locked cursor (the first-person view) stays at the centre of the screen.
			PointerPosition = Cursor.lockState == CursorLockMode.Locked
				? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)
				: (Vector2)Input.mousePosition;
			PressedKey.Alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
			PressedKey.Ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			PressedKey.Shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
			PressedKey.Space = Input.GetKey(KeyCode.Space);
			PressedKey.Alpha = null;

			foreach (var key in keys_)
			{
				bool alpha = key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9;
				if (Input.GetKeyDown(key))
				{
					if (alpha)
						PressedKey.Alpha = (int)key;
					Raise(ButtonPressed, KeyArgs(key, alpha));

					EventDelegate.Callback hotkey;
					if (hotkeys_.TryGetValue(key, out hotkey))
						hotkey();
				}
				if (Input.GetKeyUp(key))
				{
					Raise(ButtonReleased, KeyArgs(key, alpha));
					if (alpha)
						Raise(ButtonAlphaReleased, KeyArgs(key, true));
				}
			}

			if (Input.GetMouseButtonDown(0))
			{
				pointerDown_ = true;
				pointerDownTime_ = Time.unscaledTime;
				pointerDownPosition_ = PointerPosition;
				Raise(PointerHoldStart, PointerArgs());
			}
			if (Input.GetMouseButtonUp(0) && pointerDown_)
			{
				pointerDown_ = false;
				Raise(PointerHoldEnd, PointerArgs());
				if (Time.unscaledTime - pointerDownTime_ <= clickTime_
					&& Vector2.Distance(pointerDownPosition_, PointerPosition) < clickDistance_)
				{
					Raise(PointerClicked, PointerArgs());
				}
			}
			if (Input.GetMouseButtonDown(1))
			{
				Raise(MouseRightClick, PointerArgs());
			}
		}

		private InputEventArgs KeyArgs(KeyCode key, bool alpha)
		{
			var args = PointerArgs();
			args.keyCode = key;
			if (alpha)
				args.alpha = key - KeyCode.Alpha0;
			return args;
		}

		private InputEventArgs PointerArgs()
		{
			var args = new InputEventArgs();
			args.pointerPosition = PointerPosition;
			args.scrollDelta = Input.mouseScrollDelta.y;
			if (cameraManager_ != null && cameraManager_.PlayerCamera != null)
			{
				Physics.Raycast(cameraManager_.PlayerCamera.ScreenPointToRay(Target), out args.hit,
					Mathf.Infinity, ~(int)UnityLayerFlags.HandEnviroment);
			}
			return args;
		}

		private void Raise(EventHandler<InputEventArgs> handler, InputEventArgs args)
		{
			if (handler != null)
				handler(this, args);
		}
	}
}
