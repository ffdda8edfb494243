// Stands in for the community TaskManager script that Task.cs wraps: coroutine tasks that can be
// paused and stopped, run on one host object's coroutines.
using System.Collections;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
	public class TaskState
	{
		public delegate void FinishedHandler(bool manual);

		public event FinishedHandler Finished;

		IEnumerator body;
		bool running;
		bool paused;
		bool stopped;

		public bool Running { get { return running; } }

		public bool Paused { get { return paused; } }

		public TaskState(IEnumerator body)
		{
			this.body = body;
		}

		public void Start()
		{
			running = true;
			host.StartCoroutine(Run());
		}

		public void Stop()
		{
			stopped = true;
			running = false;
		}

		public void Pause()
		{
			paused = true;
		}

		public void Unpause()
		{
			paused = false;
		}

		// Steps the body one MoveNext per resume, passing its yields on; Finished(true) after Stop.
		IEnumerator Run()
		{
			while (running)
			{
				if (paused)
					yield return null;
				else if (body.MoveNext())
					yield return body.Current;
				else
					running = false;
			}
			if (Finished != null)
				Finished(stopped);
		}
	}

	static TaskManager host;

	public static TaskState CreateTask(IEnumerator coroutine)
	{
		if (host == null)
		{
			GameObject go = new GameObject("TaskManager");
			DontDestroyOnLoad(go);
			host = go.AddComponent<TaskManager>();
		}
		return new TaskState(coroutine);
	}
}
