/*
 * Serializable task records, plus a wrapper holding an array of them.
 */
using System;

[Serializable]
public class TaskObject
{
    public string title;
    public string description;
    public int complete;
}

[Serializable]
public class TaskObjectArray
{
    public TaskObject[] currentTaskList;
}
