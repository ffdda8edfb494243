/*
 * Probes four configured ping hosts over TCP when the component starts, then reports the results
 * to a server by HTTP POST. Start shows a wait tip and runs a coroutine that calls Connet for each
 * host, one second apart. Each outcome goes to DisplayPing, which comes from a timeout, an
 * exception message or ConnectionCallback's result. DisplayPing files each outcome in the next of
 * four static slots and, on the fourth, posts all four with device details to HOST.
 */
using UnityEngine;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Sockets;

class NetConncect : MonoBehaviour
{
	/// <summary>
	/// Shared by Connet and ConnectionCallback; each Connet call replaces it with a new socket.
	/// </summary>
	public static Socket _socket;
	public static int ConectID = 1;
	/// <summary>
	/// Read on each access from the third element of the "host_addr" config array.
	/// </summary>
	public string HOST { get { return JSONConfigManager.GetArrayConfigData("host_addr")[2].ToString(); } }

	/// <summary>
	/// Static, so results survive between DisplayPing calls until the fourth call posts them.
	/// </summary>
	private static string msg1 = string.Empty;
	private static string msg2 = string.Empty;
	private static string msg3 = string.Empty;
	private static string msg4 = string.Empty;
	
	static private NetConncect _instance = null;
	/// <summary>
	/// Created lazily: the first access makes a GameObject named "NetConnect" and adds this
	/// component, whose Start then begins the probes.
	/// </summary>
	static public NetConncect instance {
		get {
			if (null != _instance) {
				return _instance;
			}
			
			GameObject go = new GameObject("NetConnect");
			_instance = go.AddComponent<NetConncect>();

			return _instance;
		}
	}

	void Start()
	{
		WaitUIHandle.Start(20,"wait_server_tip_default");
		StartCoroutine(StartConnet());
	}

	private System.Collections.IEnumerator StartConnet()
	{
		Connet(LoginConfig.ping_ip_1, LoginConfig.ping_port);
		yield return new WaitForSeconds(1.0f);
		Connet(LoginConfig.ping_ip_2, LoginConfig.ping_port);
		yield return new WaitForSeconds(1.0f);
		Connet(LoginConfig.ping_ip_3, LoginConfig.ping_port);
		yield return new WaitForSeconds(1.0f);
		Connet(LoginConfig.ping_ip_4, LoginConfig.ping_port);
		yield return new WaitForSeconds(1.0f);
		WaitUIHandle.Stop(false);
	}

	public void Connet(string adr, int port)
	{
		try
		{
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			IPAddress[] iPAddresses = Dns.GetHostAddresses(adr);
			
			IPEndPoint endPoint = new IPEndPoint(iPAddresses[0],port);
			System.IAsyncResult result = _socket.BeginConnect(endPoint,new System.AsyncCallback(ConnectionCallback),_socket);
			//等待连接成功，1秒超时
			bool success = result.AsyncWaitHandle.WaitOne(1000, true);
			//连接超时就执行
			if (!success)
			{
				// Only the timeout path reports from here; a connect that completes in time
				// reports through ConnectionCallback instead.
				_socket.Close();
				DisplayPing("Time Out");
				Debug.Log("connect Time Out");
			}
		}
		catch (System.Exception ex)
		{
			DisplayPing(ex.Message);
		}
	}

	private void ConnectionCallback(System.IAsyncResult ar) 
	{
		NetBitStream ns = new NetBitStream();
		ns._socket = (Socket)ar.AsyncState;
		try
		{
			ns._socket.EndConnect(ar);
			DisplayPing("Suceess");
			_socket.Close();
		}
		catch (System.Exception ex)
		{
			// Any other exception type closes the socket without calling DisplayPing, so that
			// probe takes no slot.
			if (ex.GetType() == typeof(SocketException))
			{
				Debug.Log("ConnectionCallback Exception:" + ((SocketException)ex).SocketErrorCode);
				DisplayPing("Fail");
			}
			_socket.Close();
		}
		
	}

	public void DisplayPing(string msg) 
	{
		Debug.Log(msg);
		// Slots follow the order in which reports arrive, not which host produced them: with
		// ConectID at 3, this report lands in msg3 and ConectID becomes 4.
		int index = ConectID++;
		
		switch (index) {
		case 1:
			msg1 = msg;
			break;
		case 2:
			msg2 = msg;
			break;
		case 3:
			msg3 = msg;
			break;
		case 4:
			msg4 = msg;
			try
			{
			string _myMsg = "pf_id=" + ThirdPartyAPI.platformFlag
				+ "&mac=" + AdvertTool.ActivateArgs.Mac + "&model=" + AdvertTool.ActivateArgs.Model
					+ "&net=" + AdvertTool.ActivateArgs.Net + "&ip=" + AdvertTool.ActivateArgs.Ip
					+ "&ip_1=" + msg1 + "&ip_2=" + msg2 + "&ip_3=" + msg3 + "&ip_4=" + msg4;


			Encoding encoding = Encoding.GetEncoding("utf-8");
			string postData = _myMsg;
			byte[] postDataBytes = encoding.GetBytes(postData);
			
			HttpWebRequest _httpReq = (HttpWebRequest)WebRequest.Create(HOST);
			_httpReq.Method = "POST";
			_httpReq.ContentType = "application/x-www-form-urlencoded";
			_httpReq.ContentLength = postDataBytes.Length;
			_httpReq.Proxy = null;
			
			Stream _reqStream = _httpReq.GetRequestStream();
			_reqStream.Write(postDataBytes, 0, postDataBytes.Length);
			_reqStream.Close();
			
			HttpWebResponse _httpRes = (HttpWebResponse)_httpReq.GetResponse();
			StreamReader _resStream = new StreamReader(_httpRes.GetResponseStream(), Encoding.Default);
			
			string result = _resStream.ReadToEnd();
			Debug.Log(_myMsg);
			Debug.Log(result);
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex.Message);
			}
			// Reset after the fourth report, even when the POST threw, so the next round of
			// reports fills msg1 again.
			ConectID = 1;
			break;
		default:
			break;
		}
	}
}
