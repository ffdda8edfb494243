/*
 * Data holders for a server list: ServersInfo names a list of ServerInfo entries with version
 * numbers, and each ServerInfo may carry a notice.
 */
using System;
using System.Collections.Generic;
using Ionic.Zip;
using Newtonsoft.Json.Linq;

public class ServersInfo
{
	public int Version = 0;
	public int CSharp_version = 0;
	public string Name;
	public List<ServerInfo> Servers = null;
}

public class ServerInfo : IComparer<ServerInfo>, IComparable<ServerInfo>
{
	public int ID = 0;
	public string IP;
	public int Port = 0;
	public string Name;
	public string Status_Name;
	public int Status = 0;
	public int Pri = 0;
	public ServerNoticeInfo Notice = null;
	public int Version = 0;	

	#region IComparer and ICompatable
	/// <summary>
	/// Orders by descending Pri: Pri 5 against Pri 2 returns -1, so an ascending sort puts the
	/// higher priority first, and equal Pri gives 0.
	/// </summary>
	public int Compare(ServerInfo leftData, ServerInfo rightData)
	{
		if (leftData.Pri < rightData.Pri) {
			return 1;
		} else if (leftData.Pri > rightData.Pri) {
			return -1;
		} else {
			return 0;
		}
	}
	
	public int CompareTo(ServerInfo serverInfo)
	{
		return this.Compare(this, serverInfo);
	}
	#endregion
}

public class ServerNoticeInfo
{
	public string Title;
	public string Content;
	public string Team;
	public string Date;
}
