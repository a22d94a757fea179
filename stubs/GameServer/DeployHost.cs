// Stand-in for the game's deploy (content) host: serves the repo's deploy/ folder over HTTP.
// A folder asked for as a file is sent as a zip of the files under it (the engine stand-in reads a
// zip as an asset bundle). The content map deploy/<v>/deploy_<v>_<lang>_<bundleType>.amf3 is made
// on request from deploy/content_map/<table>.json with the project's own AMF3 writer: the root is
// an array whose associative part maps each table name to an array of row objects. A value given
// per language ({"ru": "...", "en": "..."}) becomes the text of the asked language.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Interlace.Amf;

namespace GameServer
{
	public class DeployHost
	{
		private static readonly string[] languages_ = { "ru", "en" };
		private static readonly Regex contentMapPath_ = new Regex(@"^deploy/([^/]+)/deploy_\1_([a-z]+)_[^/]+\.amf3$");

		public DeployHost(string deployDir)
		{
			DeployDir = Path.GetFullPath(deployDir);
		}

		public string DeployDir { get; private set; }

		/// <summary>
		/// The deploy/ folder (the one holding versions.info) found from the current folder or the
		/// program's folder upward; null when there is none.
		/// </summary>
		public static string FindDeployDir()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "deploy");
					if (File.Exists(Path.Combine(candidate, "versions.info")))
						return candidate;
				}
			}
			return null;
		}

		public void Handle(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			byte[] body = Get(path);
			var response = context.Response;
			if (body == null)
			{
				response.StatusCode = 404;
				body = new byte[0];
			}
			response.ContentType = "application/octet-stream";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		/// <summary>
		/// The bytes served for a path relative to the deploy folder, or null when there is none.
		/// </summary>
		public byte[] Get(string path)
		{
			string local = Path.GetFullPath(Path.Combine(DeployDir, path));
			if (local != DeployDir && !local.StartsWith(DeployDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				return null;

			if (File.Exists(local))
				return File.ReadAllBytes(local);
			if (Directory.Exists(local))
				return Zip(local);

			var match = contentMapPath_.Match(path);
			if (match.Success)
				return AmfWriter.Write(ReadContentMap(Path.Combine(DeployDir, "content_map"), match.Groups[2].Value));

			return null;
		}

		/// <summary>
		/// Every table of deploy/content_map as the client gets it for the given language.
		/// </summary>
		public static AmfArray ReadContentMap(string contentMapDir, string lang)
		{
			var map = new AmfArray();
			foreach (string file in Directory.GetFiles(contentMapDir, "*.json"))
			{
				using (var json = JsonDocument.Parse(File.ReadAllText(file)))
				{
					object table = Convert(json.RootElement, lang);
					map.AssociativeElements[Path.GetFileNameWithoutExtension(file)] = table;
				}
			}
			return map;
		}

		private static object Convert(JsonElement element, string lang)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonElement text;
					if (IsPerLanguage(element))
						return element.TryGetProperty(lang, out text) ? text.GetString() : element.GetProperty("en").GetString();

					var amfObject = new AmfObject();
					foreach (var property in element.EnumerateObject())
						amfObject.Properties[property.Name] = Convert(property.Value, lang);
					return amfObject;
				case JsonValueKind.Array:
					var array = new AmfArray();
					foreach (var item in element.EnumerateArray())
						array.DenseElements.Add(Convert(item, lang));
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int integer;
					string raw = element.GetRawText();
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && element.TryGetInt32(out integer))
						return integer;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static bool IsPerLanguage(JsonElement element)
		{
			bool any = false;
			foreach (var property in element.EnumerateObject())
			{
				if (Array.IndexOf(languages_, property.Name) < 0 || property.Value.ValueKind != JsonValueKind.String)
					return false;
				any = true;
			}
			return any;
		}

		private static byte[] Zip(string folder)
		{
			using (var stream = new MemoryStream())
			{
				using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						string name = Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/');
						archive.CreateEntryFromFile(file, name);
					}
				}
				return stream.ToArray();
			}
		}
	}
}
