// Part of the Unity engine stand-in: uGUI components as plain state, UnityEvent, pointer click events.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class TextAsset : Object
	{
		[NonSerialized] internal byte[] data = new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public override string ToString() => text;
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
		public HorizontalWrapMode horizontalOverflow;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Any pointer button clicks here, while Unity's Button reacts only to the left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		/// <summary>Setting a new value fires onValueChanged, as Unity does.</summary>
		public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
		/// <summary>
		/// As with Button, any pointer button toggles here, while Unity's Toggle reacts only to the
		/// left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) isOn = !isOn; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		[SerializeField] float m_Value;
		/// <summary>Clamped to min..max; a change fires onValueChanged.</summary>
		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Graphic placeholder;
		[SerializeField] string m_Text = "";
		/// <summary>Setting new text fires onValueChanged.</summary>
		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (value == m_Text) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
		public Vector2 position;
		public GameObject pointerPress;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>Persistent calls (from views or copied by Instantiate) run first, then runtime listeners.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable] internal class Call { public Object target; public string method; }
		internal List<Call> persistent = new List<Call>();

		internal void add_persistent(Object target, string method) => persistent.Add(new Call { target = target, method = method });

		internal UnityEventBase copy(Dictionary<Object, Object> map)
		{
			var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var c in persistent) e.add_persistent(c.target != null && map.TryGetValue(c.target, out var t) ? t : c.target, c.method);
			return e;
		}

		protected void invoke_persistent(object arg, bool has_arg)
		{
			foreach (var c in persistent.ToArray())
			{
				if (!Object.alive(c.target)) continue;
				MethodInfo m = null;
				foreach (var mi in c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
					if (mi.Name == c.method && mi.GetParameters().Length <= 1 && (m == null || (mi.GetParameters().Length == 1) == has_arg)) m = mi;
				if (m == null) { Debug.LogError("Invalid method " + c.method + " on " + c.target); continue; }
				var ps = m.GetParameters();
				try { m.Invoke(c.target, ps.Length == 0 ? null : new[] { arg != null && ps[0].ParameterType.IsInstanceOfType(arg) ? arg : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null }); }
				catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke()
		{
			invoke_persistent(null, false);
			foreach (var c in calls.ToArray()) c();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0)
		{
			invoke_persistent(arg0, true);
			foreach (var c in calls.ToArray()) c(arg0);
		}
	}
}
