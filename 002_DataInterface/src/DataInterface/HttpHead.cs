namespace DataInterface
{
	/// <summary>
	/// The method names an http_config entry's "method" is compared with.
	/// </summary>
	public static class HttpHead
	{
		public const eHttpMethodType GET = eHttpMethodType.GET;
	}
}
