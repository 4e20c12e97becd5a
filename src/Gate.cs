/*
 * Saves and restores a gate's open state. Save writes the object's id and whether animator layer 0
 * is in state "Take 001"; Load reads only that state line and fires the Open or Close trigger.
 */
using UnityEngine;
using System.Text;
using System.IO;

public class Gate : MonoBehaviour
{
	Animator animator;
	
	// Use this for initialization
	void Start ()
	{
		animator = GetComponentInChildren<Animator>();
	}
	
	public void Save(StringBuilder in_stringBuilder)
	{
		in_stringBuilder.AppendLine(GetComponent<SavegameUniqueId>().stringId);
		in_stringBuilder.AppendLine(animator.GetCurrentAnimatorStateInfo(0).IsName("Take 001") ? "1" : "0");
	}
	
	public void Load(StringReader in_reader)
	{
		if(in_reader.ReadLine() == "1")
		{
			animator.SetTrigger("Open");
		}
		else
		{
			animator.SetTrigger("Close");
		}
	}
}
