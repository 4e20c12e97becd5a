/*
 * PropertyAttribute that records the one resources file name it is given.
 */
using UnityEngine;

public class LoadFromResourcesFileAttribute : PropertyAttribute
{
	public string		resourcesFileName;

	public LoadFromResourcesFileAttribute(string in_fileName)
	{
		resourcesFileName = in_fileName;
	}
}
