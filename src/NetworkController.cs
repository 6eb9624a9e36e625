/*
 * Queues form-encoded POST requests to a game server and sends them one at a time, first in first
 * out. AddRequest builds a WWWForm through BuildForm and appends it to requestQueue; Update starts
 * the Request coroutine for the queue head whenever none is running, and Request removes that head
 * when it finishes. Responses are gzip-decompressed and parsed as JSON, and when the "success"
 * flag is true the "data" object goes to the request's callback; otherwise popups are shown.
 * SetServerURL must run before the first request is sent, because it creates the header dictionary
 * that Request reads. Network errors, parsing errors and Unity's own logged errors pause the game
 * through Time.timeScale and are reported once through the sendError latch, and RestartGame
 * restores the saved time scale.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Handles all the net connection.
/// </summary>
public sealed class NetworkController : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static NetworkController SP;
	/// <summary>
	/// Raw form body of the most recently sent request, with the session id unmasked, unlike the
	/// text written to the log.
	/// </summary>
	public string LastRequest { get; set; }
	public string LastResponse { get; set; }
	/// <summary>
	/// True from the first step of Request until the queue head is removed; Update reads it so that
	/// at most one request runs at a time.
	/// </summary>
	public bool RequestInProgress { get; set; }
	/// <summary>
	/// Cookie name/value pairs created by SetServerURL; null until then, which BuildCookie
	/// tolerates.
	/// </summary>
	private Dictionary<string, string> cookieData;
	/// <summary>
	/// Running count of reported errors, passed to SendError with each report; reset only in Awake.
	/// </summary>
	private int errorCount;

	[SuppressMessage("Microsoft.Security", "CA2241:ProvideDeserializationMethodsForSerializableTypes", Justification = "Reviewed.")]
	private string gameURL = "/dispatch.php";
	/// <summary>
	/// Text of the last Unity error caught by LogErrors, shown by RestartAppAfterError in debug
	/// builds.
	/// </summary>
	private string message;
	/// <summary>
	/// Pending requests; index 0 is the one being sent or about to be sent, and Request removes it
	/// when it ends.
	/// </summary>
	private List<RequestData> requestQueue = new List<RequestData>();
	/// <summary>
	/// Extra HTTP headers merged into every request; the only entry added in this class is Cookie.
	/// </summary>
	private Dictionary<string, string> requestHeaders;
	/// <summary>
	/// Latched true by the first error reported to the server. While it is true, later errors still
	/// show popups but are neither counted nor sent again, and nothing in this class clears it.
	/// </summary>
	private bool sendError;
	/// <summary>
	/// Time scale captured in Awake, restored by RestartGame after error handling has set it to 0.
	/// </summary>
	private float timeScale;

	/// <summary>
	/// One file part attached to a multipart form by the AddRequest overloads that take binary
	/// data.
	/// </summary>
	public struct BinaryData
	{
		public byte[] Content;
		public string FieldName;
		public string FileName;
		public string MimeType;
	}

	public struct RequestData
	{
		/// <summary>
		/// Receives the response's "data" object only when the server reports success; it is not
		/// called on any failure path.
		/// </summary>
		public Action<IJsonResult> CallbackFunktion;
		public WWWForm Form;
		public bool GetRawData;
		/// <summary>
		/// When true, a transport error shows a restart popup and is reported. When false, that
		/// error goes through the response-parsing branch instead.
		/// </summary>
		public bool ImportantRequest;
	}

	/// <summary>
	/// Adds the request.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	/// <param name="data">Data.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="important">If set to <c>true</c> important.</param>
	public void AddRequest(ParameterCollection parameters, BinaryData data, Action<IJsonResult> callback, bool important = false, bool getRawData = false)
	{
		// Wraps the single part in a one-element array and delegates to the array overload.
		this.AddRequest(parameters, new[] { data }, callback, important, getRawData);
	}

	/// <summary>
	/// Adds the request.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	/// <param name="data">Data.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="important">If set to <c>true</c> important.</param>
	public void AddRequest(ParameterCollection parameters, BinaryData[] data, Action<IJsonResult> callback, bool important = false, bool getRawData = false)
	{
		var request = new RequestData();
		var digest = string.Empty;
		var form = this.BuildForm(parameters, out digest);

		// Unlike the overload without binary data, this path queues the request whatever the
		// player's logged-out state; the session field "s" is already in the form before the parts
		// are added.
		for (var index = 0; index < data.Length; index++)
		{
			form.AddBinaryData(data[index].FieldName, data[index].Content, data[index].FileName, data[index].MimeType);
		}

		request.Form = form;
		request.ImportantRequest = important;
		request.CallbackFunktion = callback;
		request.GetRawData = getRawData;

		// The request is only queued here; Update starts it once every earlier request has
		// finished.
		this.requestQueue.Add(request);
	}

	/// <summary>
	/// Adds the request.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="important">If set to <c>true</c> important.</param>
	public void AddRequest(ParameterCollection parameters, Action<IJsonResult> callback, bool important = false, bool getRawData = false)
	{
		// While the player is logged out, only requests whose "action" parameter is "logout" are
		// queued; any other request is dropped and its callback is never called.
		if (!Player.SP.CurrentPlayerData.IsLoggedOut)
		{
			var request = new RequestData();
			var digest = string.Empty;
			var form = this.BuildForm(parameters, out digest);

			request.Form = form;
			request.ImportantRequest = important;
			request.CallbackFunktion = callback;
			request.GetRawData = getRawData;

			this.requestQueue.Add(request);
		}
		else if (parameters["action"].ToString() == "logout")
		{
			var request = new RequestData();
			var digest = string.Empty;
			var form = this.BuildForm(parameters, out digest);

			request.Form = form;
			request.ImportantRequest = important;
			request.CallbackFunktion = callback;
			request.GetRawData = getRawData;

			this.requestQueue.Add(request);
		}
	}

	public void BuildCookie()
	{
		// Joins every cookie pair as "name=value; " into one header value, in dictionary
		// enumeration order; for example, SUPPORT_LOGIN=1 plus path=/ gives "SUPPORT_LOGIN=1;
		// path=/; " in some order.
		var cookieValue = string.Empty;

		if (this.cookieData != null)
		{
			foreach (var entry in this.cookieData)
			{
				cookieValue = cookieValue + entry.Key + "=" + entry.Value + "; ";
			}
		}

		// With no pairs, the Cookie header is left out entirely rather than sent empty.
		if (!string.IsNullOrEmpty(cookieValue))
		{
			this.requestHeaders.Add("Cookie", cookieValue);
		}
	}

	/// <summary>
	/// Determines whether a request is in process.
	/// </summary>
	/// <returns><c>true</c> if this instance is request in process; otherwise, <c>false</c>.</returns>
	public bool GetRequestInProcess()
	{
		return this.RequestInProgress;
	}

	/// <summary>
	/// Gets the length of the request queue.
	/// </summary>
	/// <returns>The request queue length.</returns>
	public int GetRequestQueueLength()
	{
		return this.requestQueue.Count;
	}

	/// <summary>
	/// Determines whether there are outstanding requests.
	/// </summary>
	/// <returns><c>true</c> if this instance has oustanging requests; otherwise, <c>false</c>.</returns>
	public bool OutstandingRequests()
	{
		return this.requestQueue.Count > 0;
	}

	/// <summary>
	/// Restarts the app after error.
	/// </summary>
	public void RestartAppAfterError()
	{
		// Debug builds show the raw error text; other builds show a translated generic message, or
		// hard-coded English when no translations are loaded.
		if (Debug.isDebugBuild)
		{
			PopupManager.NewPopup("Error: " + this.message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
		}
		else if (Translation.SP.Translations.Count > 0)
		{
			PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
		}
		else
		{
			PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
		}
	}

	/// <summary>
	/// Sets the server URL.
	/// </summary>
	/// <param name="serverId">Server identifier.</param>
	/// <param name="debugCookie">If set to <c>true</c> debug cookie.</param>
	/// <param name="supportLogin">If set to <c>true</c> support log in.</param>
	public void SetServerURL(int serverId, bool debugCookie, bool supportLogin)
	{
		// Both dictionaries are replaced on each call, so earlier cookies and headers are
		// discarded before BuildCookie adds the new Cookie entry.
		this.cookieData = new Dictionary<string, string>();
		this.requestHeaders = new Dictionary<string, string>();

		if (debugCookie)
		{
			this.cookieData["XDEBUG_SESSION"] = "PHPSTORM";
			// "path" is stored as an ordinary pair, so it ends up in the Cookie header text like
			// any other entry.
			this.cookieData["path"] = "/";
		}

		if (supportLogin)
		{
			this.cookieData["SUPPORT_LOGIN"] = "1";
			this.cookieData["path"] = "/";
		}

		// Runs after the flag handling so that the header reflects the pairs just set.
		this.BuildCookie();

		// Any other serverId leaves gameURL as it was.
		switch (serverId)
		{
			case 0:
				this.gameURL = "http://game.example/dispatch.php";
				break;
			case 1:
				this.gameURL = "http://web1.game-host.example/dispatch.php";
				break;
			case 2:
				this.gameURL = "http://www.game-local.example/dispatch.php";
				break;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}

		// Resets error counting and the queue for this instance.
		this.errorCount = 0;
		this.requestQueue = new List<RequestData>();
		Json.STRICT = true;

		// Hooks Unity's log so that errors logged anywhere are reported through LogErrors.
		Application.logMessageReceived += this.LogErrors;
		// This captured value is what RestartGame restores after an error sets the time scale to
		// 0.
		this.timeScale = Time.timeScale;
	}

	/// <summary>
	/// Builds the form.
	/// </summary>
	/// <returns>The form.</returns>
	/// <param name="parameters">Parameters.</param>
	/// <param name="values">Values.</param>
	private WWWForm BuildForm(ParameterCollection parameters, out string values)
	{
		// Adds each parameter as a form field, expanding an object[] value into one field per
		// element under the same key, and concatenates the values. For example, action="buy"
		// followed by ids=[1,2] gives fields action=buy, ids=1, ids=2 and values "buy12".
		var form = new WWWForm();
		values = string.Empty;

		foreach (var entry in parameters)
		{
			if (entry.Value is object[])
			{
				var objArray = (object[])entry.Value;

				for (var i = 0; i < objArray.Length; i++)
				{
					form.AddField(entry.Key, objArray[i].ToString());
					values = values + objArray[i].ToString();
				}
			}
			else
			{
				form.AddField(entry.Key, entry.Value.ToString());
				values = values + entry.Value.ToString();
			}
		}

		// The session id is added last, after all caller fields.
		form.AddField("s", Player.SP.CurrentPlayerData.SessionId);

		return form;
	}

	/// <summary>
	/// Compress the specified data to array.
	/// </summary>
	/// <returns>The compressed array.</returns>
	/// <param name="data">Data.</param>
	private byte[] CompressToArray(string data)
	{
		// The writer and the gzip stream are disposed before ToArray, so the compressed trailer is
		// flushed into ms; MemoryStream.ToArray still works after the stream is closed.
		using (var ms = new MemoryStream())
		{

			using (var zip = new Unity.IO.Compression.GZipStream(ms, Unity.IO.Compression.CompressionMode.Compress))
			{
				using (var sw = new StreamWriter(zip))
				{
					sw.Write(data);
				}
			}

			return ms.ToArray();
		}
	}

	/// <summary>
	/// Decompress the specified data.
	/// </summary>
	/// <returns>The decompressed data.</returns>
	/// <param name="data">Data.</param>
	private string Decompress(byte[] data)
	{
		// Expects a gzip body; a plain-text or malformed response throws here, and Request's outer
		// catch treats that as a response that is not JSON.
		using (MemoryStream ms = new MemoryStream(data))
		{
			using (Unity.IO.Compression.GZipStream zip = new Unity.IO.Compression.GZipStream(ms, Unity.IO.Compression.CompressionMode.Decompress))
			{
				using (StreamReader sr = new StreamReader(zip))
				{
					return sr.ReadToEnd();
				}
			}
		}
	}

	/// <summary>
	/// Gets the form data for logging with the session id hidden.
	/// </summary>
	/// <returns>The form data text.</returns>
	/// <param name="form">Form.</param>
	private string FormDataForLog(WWWForm form)
	{
		// Decodes the url-encoded body and replaces every occurrence of the session id with "***";
		// with no session id, the text is returned unchanged.
		var text = System.Text.Encoding.UTF8.GetString(form.data);
		var sessionId = Player.SP.CurrentPlayerData.SessionId;

		return string.IsNullOrEmpty(sessionId) ? text : text.Replace(sessionId, "***");
	}

	/// <summary>
	/// Logs the errors.
	/// </summary>
	/// <param name="condition">Condition.</param>
	/// <param name="stackTrace">Stack trace.</param>
	/// <param name="type">Type.</param>
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.Log(System.String)", Justification = "Reviewed.")]
	private void LogErrors(string condition, string stackTrace, LogType type)
	{
		// Only Error and Exception messages are handled. The Debug.Log below raises a plain Log
		// message, which this filter ignores, so the handler does not recurse.
		if (type == LogType.Error || type == LogType.Exception)
		{
			var errormessage = "[Unity " + type + "] " + condition;
			Debug.Log(errormessage);

			try
			{
				// The first reported error pauses the game and stores its message for
				// RestartAppAfterError.
				if (!this.sendError)
				{
					this.errorCount++;
					Time.timeScale = 0;
					this.sendError = true;
					this.message = errormessage;

					NetworkFunctionsPlayer.SP.SendError(errormessage, stackTrace, this.errorCount);
				}
			}
			catch (Exception e)
			{
				// If reporting itself throws, a restart popup is still shown, chosen by build type
				// and whether translations are loaded.
				if (Debug.isDebugBuild)
				{
					Debug.Log("Try to send error " + e);
					PopupManager.NewPopup("Error: " + errormessage, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
				}
				else if (Translation.SP.Translations.Count > 0)
				{
					PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
				}
				else
				{
					PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
				}
			}
		}
	}

	/// <summary>
	/// Request the specified parameters, form and callback.
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="request">Request.</param>
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Text.Encoding.UTF8.GetString(System.Byte[])", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.LogWarning(System.String)", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.Log(System.String)", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.Log(System.Object)", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.LogError(System.String)", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "UnityEngine.Debug.LogWarning(System.Object)", Justification = "Reviewed.", Scope = "member", Target = "NetworkController.Request(System.String, UnityEngine.WWWForm, System.Action`1<IJsonResult>):System.Collections.IEnumerator")]
	private System.Collections.IEnumerator Request(RequestData request)
	{
		// Set during the coroutine's first step, which StartCoroutine runs at once, so Update
		// cannot start the same head twice.
		this.RequestInProgress = true;
		Debug.Log("Send Request: " + this.FormDataForLog(request.Form));
		this.LastRequest = System.Text.Encoding.UTF8.GetString(request.Form.data);

		var headers = request.Form.headers;

		// Configured headers overwrite any form header that has the same key.
		foreach (var entry in this.requestHeaders)
		{
			headers[entry.Key] = entry.Value;
		}
	
		var www = new WWW(this.gameURL, request.Form.data, headers);
		// Resumes when the download ends, whether it succeeded or failed.
		yield return www;
		this.LastResponse = www.text;

		// Transport errors on requests that are not important skip this branch and take the
		// parsing path below, where an empty body is passed over silently.
		if (www.error != null && request.ImportantRequest)
		{
			// Debug.LogError here also reaches LogErrors through the log hook, so in debug builds
			// that report sets the latch before the check below.
			if (Debug.isDebugBuild)
			{
				Debug.LogError("WWW Error: " + www.error);
				PopupManager.NewPopup("WWW Error: " + www.error, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
			}
			else if (Translation.SP.Translations.Count > 0)
			{
				PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
			}
			else
			{
				PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
			}

			// Reporting is skipped if an earlier error already set the latch; the popup above is
			// shown either way.
			if (!this.sendError)
			{
				Time.timeScale = 0;
				this.sendError = true;
				this.errorCount++;
				NetworkFunctionsPlayer.SP.SendError("WWW Error", www.error, this.errorCount);
			}
		}
		else
		{
			try
			{
				// With no bytes downloaded, nothing happens: the callback is not called and the
				// request is simply dequeued.
				if (www.bytesDownloaded > 0)
				{
					var response = Decompress(www.bytes);
					var jsonData = Json.Decode(response);

					if (jsonData != null)
					{
						var table = jsonData.ToObject();

						try
						{
							// Any exception while reading the table, including one from .Value or
							// from the callback, lands in the parsing-error catch below.
							var succeeded = table.GetBool("success").Value;

							if (succeeded)
							{
								Debug.Log("Succeeded: " + this.FormDataForLog(request.Form) + " | " + succeeded);
								request.CallbackFunktion(table.GetObject("data"));
							}
							else
							{
								Debug.LogWarning("Failed: " + this.FormDataForLog(request.Form) + " | " + table.GetObject("error").GetString("message"));

								var errorText = table.GetObject("error").GetString("message") + " (" + table.GetObject("error").GetInt("number").Value + ")";

								// With translations loaded, error numbers 100, 4 and 3 clear the
								// session id and offer a restart; any other number shows an OK
								// popup. For example, number 7 looks up "ERROR_CODE_7" and, in
								// debug builds, appends " (Error: 7)".
								if (Translation.SP.Translations.Count > 0)
								{
									if (table.GetObject("error").GetInt("number").Value != 100
										&& table.GetObject("error").GetInt("number").Value != 4
										&& table.GetObject("error").GetInt("number").Value != 3)
									{
										if (Debug.isDebugBuild)
										{
											errorText = Translation.SP.GetTranslation("ERROR_CODE_" + table.GetObject("error").GetInt("number").Value) + " (Error: " + table.GetObject("error").GetInt("number").Value + ")";
										}
										else
										{
											errorText = Translation.SP.GetTranslation("ERROR_CODE_" + table.GetObject("error").GetInt("number").Value);
										}
										
										PopupManager.NewPopup(errorText, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
									}
									else
									{
										var tmpPlayer = Player.SP.CurrentPlayerData;
										tmpPlayer.SessionId = string.Empty;
										Player.SP.CurrentPlayerData = tmpPlayer;

										errorText = Translation.SP.GetTranslation("ERROR_CODE_" + table.GetObject("error").GetInt("number").Value);
										PopupManager.NewPopup(errorText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
									}
								}
								else
								{
									PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
								}

								// Number 100, or an error string containing NOT_LOGGED_IN, marks
								// the player as logged out; after that, AddRequest queues only
								// logout actions.
								if (table.GetObject("error").GetString("string").Contains("NOT_LOGGED_IN") || table.GetObject("error").GetInt("number").Value == 100)
								{
									var tmpPlayer = Player.SP.CurrentPlayerData;
									tmpPlayer.IsLoggedOut = true;
									tmpPlayer.SessionId = string.Empty;
									Player.SP.CurrentPlayerData = tmpPlayer;
								}
							}
						}
						catch (Exception e)
						{
							if (Debug.isDebugBuild)
							{
								Debug.LogWarning("Error: " + this.FormDataForLog(request.Form) + " | " + e);
								PopupManager.NewPopup("Parsing Error: " + System.Text.Encoding.UTF8.GetString(request.Form.data) + " | " + e, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
							}
							else if (Translation.SP.Translations.Count > 0)
							{
								PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
							}
							else
							{
								PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
							}

							if (!this.sendError)
							{
								Time.timeScale = 0;
								this.sendError = true;
								this.errorCount++;
								NetworkFunctionsPlayer.SP.SendError("Parsing Error", System.Text.Encoding.UTF8.GetString(request.Form.data) + " | " + e, this.errorCount);
							}
						}
					}
					else
					{
						// Decoding returned null, so the body is treated as an invalid response
						// and reported with the raw text.
						if (Debug.isDebugBuild)
						{
							Debug.LogWarning("Invalid Response: " + www.text.Trim());
							PopupManager.NewPopup("Invalid Response: " + www.text.Trim(), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
						}
						else if (Translation.SP.Translations.Count > 0)
						{
							PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
						}
						else
						{
							PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
						}

						if (!this.sendError)
						{
							Time.timeScale = 0;
							this.sendError = true;
							this.errorCount++;
							NetworkFunctionsPlayer.SP.SendError("Invalid Response", www.text, this.errorCount);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Reached when decompression or JSON decoding throws; an empty response body is
				// taken as a lost connection and pauses the game even if the latch is already set.
				if (www.text.Length == 0)
				{
					Debug.LogError("No connection to web");
					Debug.LogWarning(e.StackTrace);
					PopupManager.NewPopup(Translation.SP.GetTranslation("CONNECTION_ERROR"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
					Time.timeScale = 0;
				}
				else if (Translation.SP.Translations.Count > 0)
				{
					PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_RESTART"), this, "RestartGame"));
				}
				else
				{
					PopupManager.NewPopup(" An error has occurred.", "Warning", new PopupManager.PopupButton("Restart", this, "RestartGame"));
				}

				if (!this.sendError)
				{
					Time.timeScale = 0;
					this.sendError = true;
					this.errorCount++;
					NetworkFunctionsPlayer.SP.SendError("Response is not a JSON", System.Text.Encoding.UTF8.GetString(request.Form.data) + " | " + www.text, this.errorCount);
				}
			}
		}

		// The head is removed whatever the outcome, so a failed request is not retried.
		this.requestQueue.RemoveAt(0);
		this.RequestInProgress = false;
	}

	/// <summary>
	/// Restarts the game.
	/// </summary>
	private void RestartGame()
	{
		// Restores the time scale captured in Awake, undoing the pause set by error handling,
		// before the account change.
		Time.timeScale = this.timeScale;
		Restarter.SP.ChangeAccount();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Starts at most one coroutine per frame, and only for the queue head, which keeps
		// requests in strict first-in-first-out order.
		if (!this.RequestInProgress && this.requestQueue.Count > 0)
		{
			StartCoroutine(this.Request(this.requestQueue[0]));
		}
	}
}
