/*
 * Plain data record for a gift: its IDs, sender ID and name, text, the sending friend and a
 * received flag.
 */
using UnityEngine;

public class Gift : MyNullable
{
	public string	fullID;
	public string	fromFBID;
	public string	fromFBNAME;
	public string	name;
	public string	description;
	
	public Friend	fromFriend;
	
	public bool		received;
}
