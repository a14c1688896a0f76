/*
 * Asset, created from the editor's asset menu, that holds a list of VersusReplay entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class MockReplaysHolder : ScriptableObject
{
	public List<VersusReplay> replays = new List<VersusReplay>();
}
