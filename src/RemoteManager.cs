using UnityEngine;
using System.Collections;

public class RemoteManager : MonoBehaviour
{
	public string url;
	
	private Hashtable _header;
	
	public void Awake()
	{
		_header = new Hashtable();
	}
	
	public void AddHeader(string name, string value)
	{
		// Hashtable.Add throws on a repeated header name, so call ClearHeaders before adding a
		// header again.
		_header.Add(name, value);
	}
	
	public void ClearHeaders()
	{
		_header.Clear();
	}
	
	private IEnumerator  sendRequest(IRequest request) 
	{
	    byte[]  postData = request.parsePostData();
	    WWW caller = null;
	    
	    if( postData != null) 
		{
	        caller = new WWW(url + request.prepareURL(), postData, _header);
	    } 
		else 
        {
	    	caller = new WWW(url + request.prepareURL());
	    }
	    
	    yield return caller;
	    
	    if(caller.error != null) 
		{
	        request.parseResponse(null, caller.error);
	    } 
		else 
		{
	        request.parseResponse(caller.bytes, null);
	    }
	    caller.Dispose();
	    
	    //посылаем сигнал на удаление менеджера
	    gameObject.SendMessage("OnRemoteComplete", null, SendMessageOptions.DontRequireReceiver);
	}
	
	public void Call(IRequest request) 
	{
	    StartCoroutine(sendRequest(request));
	}
}
