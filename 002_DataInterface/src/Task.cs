/*
 * Wraps a TaskManager.TaskState so a coroutine can be started, stopped, paused and resumed through
 * one object. The state's finish callback is raised again through this object's own Finished
 * event.
 */
using System.Collections;

public class Task
{
	public delegate void FinishedHandler(bool manual);
	
	TaskManager.TaskState task;
	public event FinishedHandler Finished;
    public bool finishedHandler = false;
    public int luaFinishHandler = 0;

	public bool Running { get { return task.Running; } }
	public bool Paused { get { return task.Paused; } }
	
	/// <summary>
	/// With autoStart true the task starts at once; pass false to call Start later.
	/// </summary>
	public Task(IEnumerator c, bool autoStart = true)
	{
		task = TaskManager.CreateTask(c);
		task.Finished += TaskFinished;
		if (autoStart)
			Start();
	}

	public void Start() { task.Start(); }
	public void Stop() { task.Stop(); }
	public void Pause() { task.Pause(); }

    public void PauseLuaTask()
    {
        task.Pause();
    }
	public void Unpause() { task.Unpause(); }
	

	void TaskFinished(bool manual)
	{
		if (Finished != null)
			Finished(manual);
	}
}
