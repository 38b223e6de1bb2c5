// Part of the stand-in for the sprite/UI library: the UI controls (UIButton, UIActionBtn, UIListItem, UISlider), their input and delegates.
using System;
using System.Reflection;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF }

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 inputDelta;	// z: scroll wheel
}

public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public interface IUIObject
{
	object Data { get; set; }
	bool controlIsEnabled { get; set; }
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void OnInput(ref POINTER_INFO ptr);
}

public interface IUIListObject : IUIObject
{
}

// Base of the controls: input handling, method-by-name wiring and delegates.
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;
	public bool bCallbackWhenDisable = false;	// local patch: value-changed delegate also called when disabled
	protected bool m_controlIsEnabled = true;
	EZValueChangedDelegate m_changeDelegate;
	EZInputDelegate m_inputDelegate;

	public object Data { get { return data; } set { data = value; } }
	public virtual bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { m_changeDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { m_inputDelegate += del; }

	// A TAP on an active, enabled control calls the wired method, then the value-changed delegate;
	// every event on it then goes to the input delegates.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!gameObject.active) return;
		if (!controlIsEnabled)
		{
			if (bCallbackWhenDisable && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) CallChangeDelegate();
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			InvokeWiredMethod();
			CallChangeDelegate();
		}
		if (m_inputDelegate != null) m_inputDelegate(ref ptr);
	}

	protected void CallChangeDelegate()
	{
		if (m_changeDelegate != null) m_changeDelegate(this);
	}

	// Sends methodToInvoke (no parameter, public or private) to scriptWithMethodToInvoke.
	void InvokeWiredMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodToInvoke, flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try { m.Invoke(scriptWithMethodToInvoke, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return;
		}
		Debug.LogError("SendMessage " + methodToInvoke + " has no receiver!");
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return m_ctrlState; } }

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	// DISABLED disables the control; any other state enables it.
	public void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	// Pressed while held (PRESS, DRAG), over on MOVE, back to normal on release.
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (gameObject.active && controlIsEnabled)
		{
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.PRESS:
				case POINTER_INFO.INPUT_EVENT.DRAG: m_ctrlState = CONTROL_STATE.ACTIVE; break;
				case POINTER_INFO.INPUT_EVENT.MOVE: m_ctrlState = CONTROL_STATE.OVER; break;
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE_OFF: m_ctrlState = CONTROL_STATE.NORMAL; break;
			}
		}
		base.OnInput(ref ptr);
	}
}

public class UIActionBtn : UIButton
{
}

public class UIListItem : UIButton, IUIListObject
{
}

public class UISlider : AutoSpriteControlBase
{
	float m_value;

	public float Value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}
