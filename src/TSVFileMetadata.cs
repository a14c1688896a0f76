/*
 * Serializable holder for one optional update time, null when absent.
 */
using System;

[Serializable]
public class TSVFileMetadata
{
	public DateTime? updatedTime;
}
