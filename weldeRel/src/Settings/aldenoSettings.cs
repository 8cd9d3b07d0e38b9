/*
 * Compile-time constants for names, markers and connection and message limits; being const, their
 * values are copied into each referencing assembly at build time.
 */
using System.ComponentModel;

namespace weldeRel.Settings
{
	public static class aldenoSettings
	{
		public const string FoxitKeyFileDelimeter = "<<!#>>";
		public const string Version = "16.3.215";
		public const string Language = "en";
		public const string LoginApplicationName = "sybeLix";
		public const string FoxitReaderPro = "[Foxit Reader Pro]";
		public const string FoxitCreater = "[Foxit License]";
		public const string PDFPageOrganizerPro = "[PDF Page Organizer Pro]";
		public const string xLinkUserName = "x-Link";
		public const string ClientAPIExtension = ".efm";

		/* TCP Pool Settings */
		public const int maxConnections = 100;
		/// <summary>
		/// Follows maxConnections, so both are 100 and change together.
		/// </summary>
		public const int MaxOutboundConnectionsPerEndpoint = maxConnections;
		/// <summary>
		/// 268435456 is 256 × 2^20 and MaxBufferSize below is 48 × 2^20, so the pool is over five
		/// times one buffer.
		/// </summary>
		public const int MaxBufferPoolSize = 268435456;
		public const int MaxBufferSize = 50331648;

		public const int ConnectionBufferSize = 4194304;
		/// <summary>
		/// int.MaxValue leaves no cap below the type's own limit.
		/// </summary>
		public const int MaxRecieveMessageSize = int.MaxValue;
		public const int MaxItemsInObjectGraph = int.MaxValue;
		public const int MaxStringContentLength = int.MaxValue;

		/* services */
		public const string ServerServiceName = "sybeLix 5 Server";
		public const string FtsServiceName = "sybeLix 5 Indexing";
		public const string OcrServiceName = "sybeLix 5 OCR";
		public const string BackupServiceName = "sybeLix Backup";
		public const string AdminUserName = "Administrator";
	}
}
