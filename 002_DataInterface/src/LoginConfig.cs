using UnityEngine;

class LoginConfig
{
		public static string server_list_url_test = "http://dev.example:8081/MaLaHero/server_list/taiwan/server_list.txt";
		public static string update_list_url_test = "http://dev.example:8081/MaLaHero/update_list/update_list.txt";
		public static string update_url_test = "http://dev.example:8081/MaLaHero/update_list/{0}";
		public static string ping_ip_1 = "update02.example";
		public static string ping_ip_2 = "update04.example";
		public static string ping_ip_3 = "203.0.113.3";
		public static string ping_ip_4 = "203.0.113.4";
		public static string server_list_url1 = "http://ftp.example/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url2 = "http://203.0.113.10/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url3 = "http://203.0.113.10/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string server_list_url4 = "http://203.0.113.10/mlyx_tw/serverlist/{0}/server_list.txt";
		public static string update_list_url1 = "http://203.0.113.10/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url1 = "http://ftp.example/mlyx_tw/update/update_file/{0}";
		public static string update_list_url2 = "http://203.0.113.10/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url2 = "http://203.0.113.10/mlyx_tw/update/update_file/{0}";
		public static string update_list_url3 = "http://203.0.113.11/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url3 = "http://203.0.113.11/mlyx_tw/update/update_file/{0}";
		public static string update_list_url4 = "http://203.0.113.12/mlyx_tw/update/update_list/update_list.txt";
		public static string update_url4 = "http://203.0.113.12/mlyx_tw/update/update_file/{0}";
}
