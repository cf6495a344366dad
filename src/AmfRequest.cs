/*
 * One AMF remoting call to the game server: lives on its own object beside the RemoteManager that
 * posts it, builds the message from method and args, hands the result object (null on an error or
 * a fault) to onResult and removes its object once the manager reports OnRemoteComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using Amf;

public class AmfRequest : MonoBehaviour, IRequest
{
	public string method;
	public object[] args;
	public System.Action<Dictionary<string, object>> onResult;

	public string prepareURL()
	{
		return "";
	}

	public byte[] parsePostData()
	{
		AmfMessage message = new AmfMessage();
		AmfBody body = new AmfBody();
		body.Target = "GameService." + method;
		body.Response = "/1";
		body.Value = args;
		message.Bodies.Add(body);
		return AmfWriter.Serialize(message);
	}

	public void parseResponse(byte[] data, string errror)
	{
		Dictionary<string, object> result = null;
		if (errror != null)
		{
			Debug.LogError("[AmfRequest] " + method + " error: " + errror);
		}
		else
		{
			try
			{
				AmfBody body = AmfReader.Deserialize(data).Bodies[0];
				if (body.Target.EndsWith("/onResult"))
				{
					result = body.Value as Dictionary<string, object>;
				}
				else
				{
					Dictionary<string, object> fault = body.Value as Dictionary<string, object>;
					Debug.LogError("[AmfRequest] " + method + " fault: " + (fault != null && fault.ContainsKey("description") ? fault["description"] : body.Value));
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("[AmfRequest] " + method + " bad answer: " + e.Message);
			}
		}
		if (onResult != null)
		{
			onResult(result);
		}
	}

	void OnRemoteComplete()
	{
		Destroy(gameObject);
	}
}
