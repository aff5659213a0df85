/*
 * Holds the tag manager settings model and the two ways it moves. TagManagerApi fetches
 * per-container JSON over HTTP and deserializes it into typed objects. TagManagerXmlSerializer
 * stores a TagManagerConfiguration as an XML data contract at one file path. DataMember names fix
 * the XML element names, and the static Default properties supply fallback values.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using MiraLor.TagManager.GoPremium;
using MiraLor.TagManager.Trial;
using MiraLor.TagManager.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.XmlSerialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraLor.TagManager
{
	/// <summary>
	/// Both parts are optional in the contract, so a stored file that lacks either one loads with
	/// null in that property, and readers must check for it.
	/// </summary>
	[DataContract(Name = "TagManagerConfiguration",
		Namespace = "http://quarefen.com")]
	public class TagManagerConfiguration
	{
		[DataMember(Name = "TrialConfiguration", IsRequired = false)]
		public TrialConfiguration TrialConfiguration { get; set; }

		[DataMember(Name = "ViewModeConfiguration", IsRequired = false)]
		public ViewModeConfiguration ViewModeConfiguration { get; set; }
	}

	[Serializable]
	public class TagManagerLoadingException : Exception
	{
		public TagManagerLoadingException() {}

		public TagManagerLoadingException(string message) : base(message) {}

		public TagManagerLoadingException(string message, Exception inner) : base(message, inner) {}

		protected TagManagerLoadingException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public class TagManagerVariableNotFoundException : Exception
	{
		public TagManagerVariableNotFoundException() {}

		public TagManagerVariableNotFoundException(string variableName)
		{
			VariableName = variableName;
		}

		public TagManagerVariableNotFoundException(string variableName, string message) : base(message)
		{
			VariableName = variableName;
		}

		public TagManagerVariableNotFoundException(string variableName, string message, Exception inner)
			: base(message, inner)
		{
			VariableName = variableName;
		}

		protected TagManagerVariableNotFoundException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Null when the parameterless or serialization constructor is used, since only the
		/// constructors that take a name assign it.
		/// </summary>
		public string VariableName { get; private set; }
	}

	public class TagManagerXmlSerializer : ITagManagerConfigurationStore
	{
		private string _filePath;

		public TagManagerXmlSerializer(string filePath)
		{
			// Rejecting null, empty and whitespace paths here lets Load and Save use the field
			// without checking it again.
			if (String.IsNullOrWhiteSpace(filePath))
			{
				throw new ArgumentException(
					String.Format("{0} can not be null or white space.", "filePath"));
			}

			_filePath = filePath;
		}

		public TagManagerConfiguration Load()
		{
			// Thrown outside the try, so a missing file gives this exception directly, with no
			// inner exception.
			if (!File.Exists(_filePath))
			{
				throw new TagManagerLoadingException("File does not exist.");
			}

			try
			{
				using (Stream stream = StreamHelper.GetReadWriteStream(_filePath))
				{
					var xmlSerializer = new StreamXmlSerializer<TagManagerConfiguration>(stream);
					return xmlSerializer.Deserialize();
				}
			}
			catch (Exception ex)
			{
				// Any failure while opening or deserializing, including malformed XML, becomes
				// this type, with the original kept as InnerException.
				throw new TagManagerLoadingException("Tag manager configuration load failed.", ex);
			}
		}

		public void Save(TagManagerConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(
					"configuration", "Tag manager configuration can not be null.");
			}

			// Creates any missing parent folders and does nothing if they already exist. The path
			// needs a directory part, because GetDirectoryName of a bare file name is empty and
			// CreateDirectory rejects an empty string.
			Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
			// Unlike Load, nothing here is caught, so I/O and serialization errors reach the
			// caller unchanged.
			using (Stream stream = StreamHelper.GetReadWriteStream(_filePath))
			{
				var xmlSerializer = new StreamXmlSerializer<TagManagerConfiguration>(stream);
				xmlSerializer.Serialize(configuration);
			}
		}
	}

	[DataContract(Name = "TrialBanderolConfiguration",
		Namespace = "http://quarefen.com")]
	public class TrialBanderolConfiguration
	{
		[DataMember(Name = "HighSeverityDays")]
		public int HighSeverityDays { get; set; }

		[DataMember(Name = "NormalSeverityDays")]
		public int NormalSeverityDays { get; set; }

		/// <summary>
		/// Returns a new object on each read, so callers may change it without affecting other
		/// defaults; the values are 3 and 15.
		/// </summary>
		public static TrialBanderolConfiguration Default
		{
			get
			{
				return new TrialBanderolConfiguration
				{
					HighSeverityDays = 3,
					NormalSeverityDays = 15,
				};
			}
		}
	}

	[DataContract(Name = "TrialDialogConfiguration",
		Namespace = "http://quarefen.com")]
	public class TrialDialogConfiguration
	{
		[DataMember(Name = "StartTrialFirstDisplay")]
		public int StartTrialFirstDisplay { get; set; }	
		
		/// <summary>
		/// The XML element is named "DaysLeftFirstDisplay" rather than after the property. Renaming
		/// the property keeps stored files readable, but changing Name would not.
		/// </summary>
		[DataMember(Name = "DaysLeftFirstDisplay")]
		public int DaysLeftViewFirstDisplay { get; set; }

		[DataMember(Name = "DaysLeftViewFrequency")]
		public int DaysLeftViewFrequency { get; set; }

		[DataMember(Name = "DaysLeftViewMaxViews")]
		public int DaysLeftViewMaxViews { get; set; }

		[DataMember(Name = "ExpiredViewMaxViews")]
		public int ExpiredViewMaxViews { get; set; }

		[DataMember(Name = "ExpiredViewFrequency")]
		public int ExpiredViewFrequency { get; set; }
	}

	[DataContract(Name = "TrialConfiguration",
		Namespace = "http://quarefen.com")]
	public class TrialConfiguration
	{
		[DataMember(Name = "IsTrialEnabled")]
		public bool IsTrialEnabled { get; set; }

		/// <summary>
		/// Stored under the element name "P". The contract Name, not the property name, must stay
		/// fixed for existing files to load.
		/// </summary>
		[DataMember(Name = "P")]
		public int Period { get; set; }

		[DataMember(Name = "TrialDialog")]
		public TrialDialogConfiguration TrialDialog { get; set; }

		[DataMember(Name = "TrialBanderol")]
		public TrialBanderolConfiguration TrialBanderol { get; set; }

		public static TrialConfiguration Default
		{
			get
			{
				return new TrialConfiguration
				{
					IsTrialEnabled = true,
					Period = 30,
					TrialBanderol = TrialBanderolConfiguration.Default,
					TrialDialog = new TrialDialogConfiguration
					{
						DaysLeftViewFirstDisplay = 0,
						DaysLeftViewFrequency = 0,
						DaysLeftViewMaxViews = -1,
						ExpiredViewFrequency = 0,
						ExpiredViewMaxViews = -1,
						StartTrialFirstDisplay = 1440
					}
				};
			}
		}
	}

	public class TagManagerApi
	{
		private const string ViewModeContainerId = "ViewMode-Windows";
		private const string TrialContainerId = "Trial-Windows_New";
		private const string GoPremiumContainerId = "GoPremium-Windows_New";
		private const string DefaultMatchConfig = "/config/json?container=";

		private readonly string _tagManagerAddress;

		/// <summary>
		/// The address is kept exactly as given and later joined by plain concatenation, so a
		/// trailing slash produces a double slash.
		/// </summary>
		public TagManagerApi(string tagManagerUrl)
		{
			_tagManagerAddress = tagManagerUrl;
		}

		public async Task<ViewModeJsonConfig> GetViewModeConfiguration()
		{
			return await GetDefaultConfigItems<ViewModeJsonConfig>(ViewModeContainerId);
		}

		public async Task<TrialJsonConfig> GetTrialConfiguration()
		{
			return await GetDefaultConfigItems<TrialJsonConfig>(TrialContainerId);
		}

		public async Task<GoPremiumJsonConfig> GetGoPremiumConfiguration()
		{
			return await GetDefaultConfigItems<GoPremiumJsonConfig>(GoPremiumContainerId);
		}

		private async Task<T> GetDefaultConfigItems<T>(string containerId)
		{
			// Example: a base address "B" with the trial container gives
			// "B/config/json?container=Trial-Windows_New".
			string address = _tagManagerAddress + DefaultMatchConfig + containerId;
			string response = await CallTagManager(address);
			return ParseDefaultConfigItemsResponse<T>(response);
		}

		private async Task<string> CallTagManager(string address)
		{
			// Stays empty unless the reply is HTTP 200, in which case the parser receives an empty
			// string.
			string responseText = String.Empty;
			// GetResponseAsync throws WebException for error status codes, and that exception
			// propagates through the public Get methods.
			using (WebResponse response = await ((HttpWebRequest)WebRequest.Create(address)).GetResponseAsync())
			{
				var httpResponse = response as HttpWebResponse;
				if (httpResponse != null
					&& httpResponse.StatusCode == HttpStatusCode.OK)
				{
					// Passing true lets a byte order mark choose the encoding; without one, the
					// reader falls back to UTF-8.
					using (var streamReader = new StreamReader(response.GetResponseStream(), true))
					{
						responseText = streamReader.ReadToEnd();
					}
				}
			}

			return responseText;
		}

		private T ParseDefaultConfigItemsResponse<T>(string response)
		{
			// The JSON is parsed to a token, written back to text and then deserialized into T.
			// Json.NET attribute rules such as Required.Always therefore apply in that second
			// step.
			JToken responseObj = JToken.Parse(response);
			return GetResult<T>(responseObj);
		}

		private TResult GetResult<TResult>(JToken jresult)
		{
			return JsonConvert.DeserializeObject<TResult>(jresult.ToString());
		}
	}
}
