/*
 * Holds the static host, port and URL settings for the server list, the update list, the update
 * files and the ping checks. They are all built from server_host and http_port the first time the
 * class is used.
 */
using System;
using UnityEngine;

class LoginConfig
{
		public static string server_host = "127.0.0.1";
		// The update and server-list host's port: setting GAMESERVER_HTTP_PORT, else http's own.
		public static string http_port = Environment.GetEnvironmentVariable("GAMESERVER_HTTP_PORT") ?? "80";
		/// <summary>
		/// Parsed during static initialization, so a non-numeric GAMESERVER_HTTP_PORT makes the
		/// first use of LoginConfig throw a TypeInitializationException.
		/// </summary>
		public static int ping_port = int.Parse(http_port);
		/// <summary>
		/// The three test URLs use a fixed port 8081 instead of http_port.
		/// </summary>
		public static string server_list_url_test = "http://" + server_host + ":8081/MaLaHero/server_list/taiwan/server_list.txt";
		public static string update_list_url_test = "http://" + server_host + ":8081/MaLaHero/update_list/update_list.txt";
		public static string update_url_test = "http://" + server_host + ":8081/MaLaHero/update_list/{0}";
		/// <summary>
		/// All four ping targets point at the same host.
		/// </summary>
		public static string ping_ip_1 = server_host;
		public static string ping_ip_2 = server_host;
		public static string ping_ip_3 = server_host;
		public static string ping_ip_4 = server_host;
		/// <summary>
		/// Static fields initialize in declaration order, so server_host and http_port must stay
		/// above these URLs. If moved below, they would still be null here and add nothing to the
		/// string. {0} is a format placeholder for a path segment.
		/// </summary>
		public static string server_list_url1 = "http://" + server_host + ":" + http_port + "/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url2 = "http://" + server_host + ":" + http_port + "/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url3 = "http://" + server_host + ":" + http_port + "/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url4 = "http://" + server_host + ":" + http_port + "/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string update_list_url1 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url1 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_file/{0}";
		public static string update_list_url2 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url2 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_file/{0}";
		public static string update_list_url3 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url3 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_file/{0}";
		public static string update_list_url4 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url4 = "http://" + server_host + ":" + http_port + "/mlyx_tw/update/update_file/{0}";
}
