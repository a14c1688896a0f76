/*
 * Lets Unity's string-based Invoke and coroutine calls take delegates by passing the delegate's
 * method name. The Reinvoke and Restart variants first cancel or stop anything pending under that
 * name, so only the new schedule remains. Only the name is used and the delegate's target object
 * is ignored, so the method must exist on monoBeh itself.
 */
using System.Collections;
using UnityEngine;

public static class MonoBehExtensions
{
	public delegate void Task();

	public delegate IEnumerator CoroutineTask();

	public static void Invoke(this MonoBehaviour monoBeh, Task task, float newTime)
	{
		// For example, passing this.Fire schedules the method named "Fire" to run after newTime
		// seconds.
		monoBeh.Invoke(task.Method.Name, newTime);
	}

	public static void Reinvoke(this MonoBehaviour monoBeh, Task task, float newTime)
	{
		string methodName = task.Method.Name;
		monoBeh.CancelInvoke(methodName);
		monoBeh.Invoke(methodName, newTime);
	}

	public static void Reinvoke(this MonoBehaviour monoBeh, string funcName, float newTime)
	{
		monoBeh.CancelInvoke(funcName);
		monoBeh.Invoke(funcName, newTime);
	}

	public static void CancelInvoke(this MonoBehaviour monoBeh, Task task)
	{
		monoBeh.CancelInvoke(task.Method.Name);
	}

	public static bool IsInvoking(this MonoBehaviour monoBeh, Task task)
	{
		return monoBeh.IsInvoking(task.Method.Name);
	}

	public static void InvokeRepeating(this MonoBehaviour monoBeh, Task task, float delay, float rate)
	{
		monoBeh.InvokeRepeating(task.Method.Name, delay, rate);
	}

	public static void ReinvokeRepeating(this MonoBehaviour monoBeh, Task task, float delay, float rate)
	{
		string methodName = task.Method.Name;
		monoBeh.CancelInvoke(methodName);
		monoBeh.InvokeRepeating(methodName, delay, rate);
	}

	/// <summary>
	/// Starting a coroutine by name requires a method with no more than one parameter, and
	/// CoroutineTask takes none.
	/// </summary>
	public static Coroutine StartCoroutine(this MonoBehaviour monoBeh, CoroutineTask task)
	{
		return monoBeh.StartCoroutine(task.Method.Name);
	}

	/// <summary>
	/// Stopping by name only affects coroutines that were started by name, such as those started
	/// through these helpers.
	/// </summary>
	public static void StopCoroutine(this MonoBehaviour monoBeh, CoroutineTask task)
	{
		monoBeh.StopCoroutine(task.Method.Name);
	}

	public static Coroutine RestartCoroutine(this MonoBehaviour monoBeh, string coroName)
	{
		monoBeh.StopCoroutine(coroName);
		return monoBeh.StartCoroutine(coroName);
	}

	public static Coroutine RestartCoroutine(this MonoBehaviour monoBeh, CoroutineTask task)
	{
		monoBeh.StopCoroutine(task.Method.Name);
		return monoBeh.StartCoroutine(task.Method.Name);
	}
}
