// Content (issue 3, job J3): the AMF3 codec on the shipped content tables, ContentMap filled from a
// map, and ContentManager loading from the deploy host stand-in with the version gate both ways; a
// downloaded zip whose unzip failed is unzipped again (issue 19).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using GameServer;
using Interlace.Amf;
using TelnoFen;
using TelnoFen.Infrastructure;
using TelnoFen.Infrastructure.FileSystem;
using TelnoFen.Infrastructure.SingletonManagerCore;
using TelnoFen.MagicCraft;
using TelnoFen.MagicCraft.Content;
using TelnoFen.MagicCraft.GameStates;
using UnityEngine;
using Xunit;
using static MagicCraft.Tests.TestGame;

namespace MagicCraft.Tests
{
	[Collection("Engine")]
	public class ContentTests
	{
		/// <summary>
		/// Resolved once for the class; both codec tests read their tables from this folder, one in
		/// Russian ("ru") and one in English ("en").
		/// </summary>
		private static readonly string contentMapDir_ = Path.Combine(DeployHost.FindDeployDir(), "content_map");

		[Fact]
		public void AmfWriterAndReaderRoundTripTheContentTables()
		{
			AmfArray map = DeployHost.ReadContentMap(contentMapDir_, "ru");

			// The whole map goes to bytes and back, so AssertSameAmf compares every nested array,
			// object and scalar with the tables as they were read from disk.
			var back = (AmfArray)AmfReader.Read(AmfWriter.Write(map));

			AssertSameAmf(map, back);
			// Numbers keep their kind through the codec: panelSize must come back as an int and
			// gravity as a double, so an int that came back as a double would fail here.
			var settings = (AmfObject)((AmfArray)back.AssociativeElements["client_settings"]).DenseElements[0];
			Assert.IsType<int>(settings.Properties["panelSize"]);
			Assert.IsType<double>(settings.Properties["gravity"]);
		}

		[Fact]
		public void ContentMapIsFilledFromTheMap()
		{
			// The map goes through the codec before it is used, so ContentMap gets the values in
			// the form the reader produces, not the form ReadContentMap built.
			AmfArray map = (AmfArray)AmfReader.Read(AmfWriter.Write(DeployHost.ReadContentMap(contentMapDir_, "en")));

			// The assertions below read static members (ContentMap.ClientSettings,
			// ContentMap.Artikuls, Localisations), so this instance is used only to fill them.
			new ContentMap().SetValues(map.AssociativeElements);

			Assert.Equal(9, ContentMap.ClientSettings.panelSize);
			Assert.Equal(20f, ContentMap.ClientSettings.gravity);
			Assert.Equal(2, ContentMap.Artikuls[6].type_id);
			Assert.Equal("Workbench", ContentMap.Artikuls[6].title);
			Assert.Equal("content/maps/island_1.mcm", ContentMap.Islands[1].GetFullClientMapPath());
			Assert.Equal("Cancel", Localisations.Get("UI_Cancel"));
		}

		[Fact]
		public void ContentManagerLoadsTheContentOfAClientThatIsUpToDate()
		{
			using (var run = new ContentRun())
			{
				// Load returns either when the Loaded event has fired or when three seconds have
				// passed, so this assertion is what tells the two apart.
				run.Load();

				Assert.True(run.Loaded);
				Assert.Equal("Кирка", ContentMap.Artikuls[7].title);
				Assert.Equal("Отмена", Localisations.Get("UI_Cancel"));
			}
		}

		[Fact]
		public void ContentManagerStopsAnOutdatedClientWithItsMessageAndQuits()
		{
			string version = DataStorage.version;
			// The static version is lowered to make the client outdated, and the finally block
			// puts it back so later tests see the real value.
			DataStorage.version = "0.9";
			try
			{
				using (var run = new ContentRun())
				{
					run.Load();

					Assert.False(run.Loaded);
					string message = Localisations.vocabulary["Obsolete_Version_Android"];
					// The dialogue must show the localised text stored under
					// Obsolete_Version_Android, compared with exactly what the vocabulary holds.
					Assert.Contains(run.Labels(), label => label.text == message);

					run.Click("okButton");
					Assert.True(Engine.QuitRequested);
				}
			}
			finally
			{
				DataStorage.version = version;
			}
		}

		[Fact]
		public void AnUnzipThatFailedIsDoneAgainFromAWholeDownload()
		{
			// Each run gets its own temp folder, which the finally block deletes with everything
			// in it.
			string dir = Path.Combine(Path.GetTempPath(), "unzip-tests-" + Guid.NewGuid().ToString("N"));
			try
			{
				ResetGame();
				// The data path is set before SingletonManager.Init, so the services created
				// during the Init phase already see the temp folder.
				Application.persistentDataPath = Path.Combine(dir, "persistent");
				SingletonManager.Init();
				SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
				SingletonManager.InitiatePhase(SingletonPhase.Init);
				var zip = new MemoryStream();
				// leaveOpen is true so the MemoryStream is still readable after the archive is
				// disposed; disposing the archive writes the zip's central directory at the end of
				// the stream.
				using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				using (var writer = new StreamWriter(archive.CreateEntry("map.txt").Open()))
					writer.Write("island");
				// Half of these bytes lacks that central directory at the end, which is why the
				// cut copy must fail to unzip.
				byte[] whole = zip.ToArray();

				// A download cut short: the end of the archive is missing.
				Assert.False(Unzip(dir, "cut", whole.Take(whole.Length / 2).ToArray()));
				// Both copies unzip into the same "maps" target, so the whole download has to
				// succeed even after the failed attempt.
				Assert.True(Unzip(dir, "whole", whole));

				// The extracted file lands under persistentDataPath/pack/maps, not next to the zip
				// that was written in dir.
				Assert.Equal("island", File.ReadAllText(Path.Combine(Application.persistentDataPath, "pack", "maps", "map.txt")));
			}
			finally
			{
				ResetGame();
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Loads the bytes as dir/folder/pack.zip and unzips them into "maps"; true when that
		/// completed, false when it ended with an error.
		/// </summary>
		private static bool Unzip(string dir, string folder, byte[] bytes)
		{
			string file = Path.Combine(dir, folder, "pack.zip");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, bytes);
			var holder = new FileHolder(new FileGetter("file://" + file), FileType.Bytes);
			bool loaded = false;
			holder.Completed += (s, e) => loaded = true;
			holder.Start();
			RunFramesUntil(() => loaded, 10);

			var task = new UnzipTask("maps", holder);
			// null means still running, true means Completed fired, false means Error fired; if
			// neither fires within the limit, completed.Value throws and the test fails.
			bool? completed = null;
			task.Completed += (s, e) => completed = true;
			task.Error += (s, e) => completed = false;
			task.Start();
			RunFramesUntil(() => completed.HasValue, 10);
			return completed.Value;
		}

		private static void AssertSameAmf(object expected, object actual)
		{
			// The types are compared first, so an int against a double fails even when the values
			// are equal, and two nulls pass.
			Assert.Equal(expected?.GetType(), actual?.GetType());
			if (expected is AmfArray array)
			{
				var other = (AmfArray)actual;
				Assert.Equal(array.DenseElements.Count, other.DenseElements.Count);
				for (int i = 0; i < array.DenseElements.Count; i++)
					AssertSameAmf(array.DenseElements[i], other.DenseElements[i]);
				// The keys are compared after sorting, so a dictionary's order does not matter,
				// but a missing or extra key fails.
				Assert.Equal(array.AssociativeElements.Keys.OrderBy(k => k), other.AssociativeElements.Keys.OrderBy(k => k));
				foreach (var pair in array.AssociativeElements)
					AssertSameAmf(pair.Value, other.AssociativeElements[pair.Key]);
			}
			else if (expected is AmfObject amfObject)
			{
				var other = (AmfObject)actual;
				Assert.Equal(amfObject.Properties.Keys.OrderBy(k => k), other.Properties.Keys.OrderBy(k => k));
				foreach (var pair in amfObject.Properties)
					AssertSameAmf(pair.Value, other.Properties[pair.Key]);
			}
			else
			{
				Assert.Equal(expected, actual);
			}
		}

		/// <summary>
		/// The deploy host on a free port and the services ContentManager uses, in a fresh engine and
		/// a fresh settings folder where the language saved is Russian.
		/// </summary>
		private sealed class ContentRun : IDisposable
		{
			private readonly HttpListener server_;
			private readonly string persistent_ = Path.Combine(Path.GetTempPath(), "content-tests-" + Guid.NewGuid().ToString("N"));

			public ContentRun()
			{
				Engine.Reset();
				Application.persistentDataPath = persistent_;
				// This save must come after the path is set, so the settings file lands in the
				// fresh folder.
				PersistanceManager.Save(new PersistanceUserSettings { lang = "ru" });

				int port;
				server_ = StartGameServer(out port);

				// Disposing and initialising again drops any services that an earlier test left
				// behind.
				SingletonManager.Dispose();
				SingletonManager.Init("ContentTests");
				SingletonManager.Add(new PermanentUnityEvent(), true);
				SingletonManager.Add(new PermanentUnityObjects(), true);
				SingletonManager.Add(new PrefabsManager(), true);
				var filesManager = SingletonManager.Add(new FilesManager(), true);
				// Downloads are pointed at the local listener on the port it was given.
				filesManager.defaultHosting = string.Format("http://127.0.0.1:{0}/", port);
				Content = SingletonManager.Add(new ContentManager(), true);
				// The handler is attached before Load is ever called, so a load that finishes
				// within a frame is still seen.
				Content.Loaded += (s, a) => Loaded = true;
				SingletonManager.Add(new SplashScreenManager(), true);
				SingletonManager.Add(new DialogueManager(), true);
				SingletonManager.Add<UnityEvent>(new UnityEventRuntimeConductor());
				SingletonManager.Add(new QueueManager());
				SingletonManager.Add(new CameraManager());
				SingletonManager.Add(new NGUIManager());
				SingletonManager.Add(new CursorManager());
				SingletonManager.Add(new InputManager());
				SingletonManager.Add(new WindowsManager());
				SingletonManager.InitiatePhase(SingletonPhase.Init);
			}

			public ContentManager Content { get; private set; }
			public bool Loaded { get; private set; }

			/// <summary>
			/// Loads and runs frames until content is loaded or three seconds have passed.
			/// </summary>
			public void Load()
			{
				Content.Load();
				var until = DateTime.UtcNow.AddSeconds(3);
				while (!Loaded && DateTime.UtcNow < until)
				{
					Engine.Frame(1f / 30);
					// The short sleep gives the listener's threads time to answer between frames;
					// the deadline is measured in real time, not frames.
					Thread.Sleep(10);
				}
			}

			public IEnumerable<UILabel> Labels()
			{
				return Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<UILabel>(true));
			}

			public void Click(string buttonName)
			{
				// First throws if no button has that name, which fails the test with an exception.
				var button = Engine.RootObjects.SelectMany(root => root.GetComponentsInChildren<UIButton>(true))
					.First(b => b.gameObject.name == buttonName);
				button.gameObject.SendMessage("OnClick");
			}

			public void Dispose()
			{
				// The services are disposed before the server stops, and the folder is deleted
				// last.
				SingletonManager.Dispose();
				server_.Stop();
				Engine.Reset();
				if (Directory.Exists(persistent_))
					Directory.Delete(persistent_, true);
			}
		}
	}
}
