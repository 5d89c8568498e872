using System;
using System.Collections.Generic;

/// <summary>
/// The update server's dead.json; the field names are its keys.
/// </summary>
[Serializable]
public class DeadVersionData
{
	public List<string> windowsGameDeadVersions;
	public string downloadLink;
}
