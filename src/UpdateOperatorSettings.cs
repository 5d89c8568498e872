using UnityEngine;

/// <summary>
/// One platform's update server and executable names, copied into the UpdateOperator's hidden
/// fields before the update check.
/// </summary>
[CreateAssetMenu(fileName = "UpdateOperatorSettings", menuName = "Update Operator Settings")]
public class UpdateOperatorSettings : ScriptableObject
{
	public string serverFileListURL;
	public string serverDeadVersionListURL;
	public string gameFullExe;
	public string patcherFullExe;

	public void updateOperatorSettings(UpdateOperator updateOperator)
	{
		updateOperator.serverFileListURL = serverFileListURL;
		updateOperator.serverDeadVersionListURL = serverDeadVersionListURL;
		updateOperator.gameFullExe = gameFullExe;
		updateOperator.patcherFullExe = patcherFullExe;
	}
}
