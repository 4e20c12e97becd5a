/*
 * PropertyAttribute that only stores the project path, search pattern, extension flag and
 * System.IO SearchOption passed to its constructor, for whatever reads the attribute.
 */
using UnityEngine;
using System.IO;

public class FileSelectionAttribute : PropertyAttribute
{
	public string			projectPath = string.Empty;
	public string			searchPattern = string.Empty;
	public bool				includeExtension = false;
	public SearchOption		searchOption;

	public FileSelectionAttribute( string in_projectPath, string in_searchPattern, bool in_includeExtension, SearchOption in_searchOption )
	{
		projectPath = in_projectPath;
		searchPattern = in_searchPattern;
		includeExtension = in_includeExtension;
		searchOption = in_searchOption;
	}
}
