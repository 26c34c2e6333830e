using System;
using System.Collections.Generic;

namespace DataAquisition.DataDownloaders
{
    public class TaskHelper
    {
        List<string> completedTasks = new List<string>();
        List<string> cancelledTasks = new List<string>();
        List<string> activeTasks = new List<string>();
        /// <summary>
        /// Cancel the specific taskID.
        /// </summary>
        /// <param name="taskID"></param>
        public void CancelTask(string taskID)
        {
            lock (this)
            {
                if (activeTasks.Contains(taskID))
                {
                    activeTasks.Remove(taskID);
                    cancelledTasks.Add(taskID);
                }
                else
                    if (!(completedTasks.Contains(taskID) || cancelledTasks.Contains(taskID)))
                        throw new InvalidOperationException(string.Format("Can not find task ID {0} in the task list.", taskID));

            }
        }
        /// <summary>
        /// Checks if a task has been completed.
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public bool IsTaskCompleted(string taskID)
        {
            bool result;
            lock (this)
            {
                result = completedTasks.Contains(taskID);
            }
            return result;
        }
        /// <summary>
        /// Cancel the active tasks registered with the helper.
        /// </summary>
        public void CancelAllTasks()
        {
            lock (this)
            {
                cancelledTasks.AddRange(activeTasks);
                activeTasks.Clear();
            }
        }
        /// <summary>
        /// Checks if the task is active.
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public bool IsTaskActive(string taskID)
        {
            bool result;
            lock (this)
            {
                result = activeTasks.Contains(taskID);
            }
            return result;
        }
        /// <summary>
        /// Checks if the task is canceled.
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public bool IsTaskCanceled(string taskID)
        {
            bool result;
            lock (this)
            {
                result = cancelledTasks.Contains(taskID);
            }
            return result;
        }
        /// <summary>
        /// Start a new task, and returns taskid for the task.
        /// </summary>
        /// <returns></returns>
        public string StartNewTask()
        {
            string taskID = generateTaskID();
            lock (this)
            {
                activeTasks.Add(taskID);
            }
            return taskID;
        }
        /// <summary>
        /// End a task with the specific taskID.
        /// </summary>
        /// <param name="taskID"></param>
        public void EndTask(string taskID)
        {
            lock (this)
            {
                if (activeTasks.Contains(taskID))
                {
                    activeTasks.Remove(taskID);
                    completedTasks.Add(taskID);
                }
                else
                    throw new InvalidOperationException(string.Format("Can not find task ID {0} in the task list.", taskID));
            }
        }
        /// <summary>
        /// Generator to create taskID.
        /// </summary>
        /// <returns></returns>
        private string generateTaskID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
