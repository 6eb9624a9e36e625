// Stands in for NGUI's EventDelegate: a call to a method of a MonoBehaviour (target and method name) or to a callback.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// These fields are private and lack SerializeField, so Unity does not serialize them; NGUI's
    /// EventDelegate marks its target and method name with SerializeField.
    /// </summary>
    private MonoBehaviour target;
    private string methodName;
    private Callback callback;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public EventDelegate(Callback call)
    {
        this.callback = call;
    }

    public bool isValid
    {
        get { return this.callback != null || (this.target != null && !string.IsNullOrEmpty(this.methodName)); }
    }

    /// <summary>Calls the callback or the target's method; parameters of that method get their default values.</summary>
    public bool Execute()
    {
        if (this.callback != null)
        {
            this.callback();
            return true;
        }

        if (!this.isValid)
        {
            return false;
        }

        MethodInfo best = null;
        foreach (MethodInfo m in this.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (m.Name == this.methodName && (best == null || m.GetParameters().Length < best.GetParameters().Length))
            {
                best = m;
            }
        }

        if (best == null)
        {
            Debug.LogError("EventDelegate: " + this.target.GetType() + " has no method " + this.methodName);
            return false;
        }

        ParameterInfo[] ps = best.GetParameters();
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            args[i] = ps[i].ParameterType.IsValueType ? System.Activator.CreateInstance(ps[i].ParameterType) : null;
        }

        try
        {
            best.Invoke(this.target, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }

        return true;
    }

    public void Clear()
    {
        this.target = null;
        this.methodName = null;
        this.callback = null;
    }

    public override bool Equals(object obj)
    {
        EventDelegate d = obj as EventDelegate;
        return d != null && (this.callback != null ? this.callback.Equals(d.callback) : (object)this.target == (object)d.target && this.methodName == d.methodName);
    }

    public override int GetHashCode()
    {
        return this.methodName != null ? this.methodName.GetHashCode() : 0;
    }

    /// <summary>
    /// Delegates stay in the list after they run: this stub has no one-shot flag, unlike NGUI,
    /// whose Execute removes one-shot delegates from the list.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                list[i].Execute();
            }
        }
    }

    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (list != null && del != null && !list.Contains(del))
        {
            list.Add(del);
        }
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        Add(list, new EventDelegate(callback));
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        list.Clear();
        Add(list, del);
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate del)
    {
        return list != null && list.Remove(del);
    }
}
