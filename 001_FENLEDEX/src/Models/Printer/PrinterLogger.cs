/*
 * Reads a printer's print history from its local HTTP API as JSON, stores it as an XML log file
 * with an MD5 checksum, and later uploads that file to a log server. The intended order is
 * GetInfo, then WriteFile with its result, then PostToServer, which reloads the saved file,
 * rebuilds the XML and runs the server handshake: open a session, put the file, and cancel the
 * session on failure. All requests share one static HttpClient, so Cancel can abort whatever is in
 * flight. Each public method returns early unless the current printer type is PrinterType.CP1500,
 * and GetInfo and PostToServer also require the analytics agreement.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Common.HTTP;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Preference;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;
using System.Timers;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// PrinterLogger
    /// </summary>
    internal static class PrinterLogger
    {
        // retry max count
        private const int RetryMaxCount =  5;
        
        // retry sleep time[msec]
        private const int RetrySleepTime = 3000;
        
        // printer api protocol
        private const string PrinterApiProtcol = "http://";
        
        // printer api port
        private const string PrinterApiPort = ":52280";
        
        // printer api path
        private const string PrinterApiPath = "/scapi/prt_hist/";
        
        // one request timeout[sec]
        private const int OneRequestTimeout = 3;

        // HTTP timeout time again
        private const int DefaultTimeout = 15000;
        
        // filename
        private const string CP1500PrinterLogName = "CP1500_PrinterLog.xml";
        
        /// <summary>
        /// Http Client
        /// </summary>
        private static readonly HttpClient _httpClient;

        /// <summary>
        /// static constructor
        /// </summary>
        static PrinterLogger()
        {
            // Redirects are not followed automatically, so 301/302/303/307 responses from the log
            // server reach the redirect branch of the private PostToServer, which reads the new
            // address itself.
            var httpClientHandler = new HttpClientHandler() { AllowAutoRedirect = false };
            var httpClient = new HttpClient(httpClientHandler);
            // This per-request limit applies to every call on the shared client, including the
            // log-server requests, not just the printer query.
            httpClient.Timeout = TimeSpan.FromSeconds(OneRequestTimeout);
            _httpClient = httpClient;
        }

        /// <summary>
        /// Get printer log info
        /// </summary>
        /// <returns>printer log info</returns>
        public static async Task<Dictionary<string, object>> GetInfo(CancellationTokenSource cancellationTokenSource)
        {
            // For any other printer type an empty dictionary is returned; WriteFile treats an
            // empty dictionary as nothing to write.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != PrinterType.CP1500)
            {
                DebugLog.Info(null, $"Not Supported.");
                return new Dictionary<string, object>();
            }
            // Without the user's agreement nothing is requested from the printer, and the empty
            // result leaves WriteFile with nothing to save.
            if (AnalystLogger.GetAgreement() != AnalystLogger.AgreementStatus.Agree)
            {
                return new Dictionary<string, object>();
            }

            var deviceInfo = new Dictionary<string, object>();
            System.Timers.Timer timer = null;
            try
            {
                // A null token source is allowed; the requests then run with
                // CancellationToken.None and are stopped only by the watchdog timer or the
                // per-request timeout.
                var token = cancellationTokenSource?.Token ?? CancellationToken.None;
                var uriString = PrinterApiProtcol +
                                FENLEDEX.Constants.PrinterConstants.PrinterIPAddress +
                                PrinterApiPort +
                                PrinterApiPath;

                // This 15 s watchdog covers the whole retry loop: up to 5 attempts of up to 3 s
                // each plus overhead. When it fires, Cancel aborts the pending requests on the
                // shared client.
                timer = new System.Timers.Timer(DefaultTimeout);
                timer.Elapsed += (sender, e) =>
                {
                    DebugLog.Info(null, "HttpGetRequest Timeout.");
                    Cancel();
                };
                timer.Start();
                // The HTTP helper is synchronous, so the loop runs on a worker thread, and the
                // caller awaits it without blocking.
                await Task.Run(() =>
                {
                    var result = false;
                    // The loop ends after RetryMaxCount attempts, on the first 200 OK (via break),
                    // or when the caller's token source reports cancellation. A cancellation
                    // triggered by the timer does not set result, so further attempts fail fast on
                    // the cancelled client.
                    for (var i = 0; i < RetryMaxCount && !result; i++)
                    {
                        using (var response = HttpUtils.HttpGetRequest(_httpClient, new Uri(uriString), null, token))
                        {
                            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var allHistory = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                                // The whole JSON object becomes the result, keyed by the printer's
                                // field names; WriteXmlElements later maps these names through
                                // PrinterLogXml.PrinterElementNamesV300.
                                deviceInfo = JSonUtils.Deserialize<Dictionary<string, object>>(allHistory);
                                break;
                            }
                            // A non-OK or null response only stops the retries if the caller has
                            // requested cancellation; otherwise the next attempt starts
                            // immediately, with no pause between attempts.
                            result = (cancellationTokenSource != null) && cancellationTokenSource.IsCancellationRequested;
                        }
                    }
                });
                timer.Stop();
                timer.Dispose();
            }
            catch (Exception exception)
            {
                DebugLog.Error(null, exception);
            }
            finally
            {
                timer?.Stop();
                timer?.Dispose();
            }

            return deviceInfo;
        }

        /// <summary>
        /// Write file of printer log info
        /// </summary>
        /// <param name="deviceInfo">printer log info</param>
        public static void WriteFile(Dictionary<string, object> deviceInfo)
        {
            // Both the file name and the app-info dictionary depend on the printer type, so
            // unsupported types stop here before anything touches the disk.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != PrinterType.CP1500)
            {
                DebugLog.Info(null, $"Not Supported.");
                return;
            }
            // An empty dictionary, as GetInfo returns on refusal, failure or an unsupported type,
            // leaves any earlier log file untouched.
            if ((deviceInfo == null) || (deviceInfo.Count == 0))
            {
                return;
            }

            // GetAppInfo supplies the Version, OSVersion, Locale and ID values that
            // WriteXmlElements indexes directly, so an empty result has to stop here.
            var appInfo = PrinterLogger.GetAppInfo();
            if ((appInfo == null) || (appInfo.Count == 0))
            {
                return;
            }

            try
            {
                var directoryName = PathEx.GetDirectoryPath(DirectoryKey.PrinterLog);
                if (!FileEx.Exists(directoryName))
                {
                    FileEx.CreateDirectory(directoryName);
                }

                var filename = PrinterLogger.GetPrinterLogFileName(App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType);
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }
                var filePath = System.IO.Path.Combine(directoryName, filename);
                // Only one pending log exists per printer type. A new capture replaces the file,
                // so an upload still waiting sends only the latest history.
                if (FileEx.Exists(filePath))
                {
                    FileEx.DeleteFile(filePath);
                }
                // The Encrypted and Application attributes and the V3.0.0 layout written here are
                // exactly what the public PostToServer checks for when it reads the file back.
                var writer = XmlWriter.Create(filePath);
                PrinterLogger.WriteXmlElements(writer, deviceInfo, appInfo);
                writer.Close();
            }
            catch (Exception exception)
            {
                DebugLog.Error(null, exception);
            }
        }

        /// <summary>
        /// Post printer log to the server
        /// </summary>
        public static void PostToServer()
        {
            // Unlike WriteFile, there is no data check here: the presence of the saved file is the
            // signal that something is waiting to be sent.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != PrinterType.CP1500)
            {
                DebugLog.Info(null, $"Not Supported.");
                return;
            }
            var directoryName = PathEx.GetDirectoryPath(DirectoryKey.PrinterLog);
            var filename = PrinterLogger.GetPrinterLogFileName(App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType);
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            var tmpFilePath = System.IO.Path.Combine(directoryName, filename);
            if (FileEx.Exists(tmpFilePath))
            {
                // If the agreement has been withdrawn since the file was written, the pending log
                // is discarded rather than sent.
                if (AnalystLogger.GetAgreement() != AnalystLogger.AgreementStatus.Agree)
                {
                    FileEx.DeleteFile(tmpFilePath);
                    return;
                }
                // Runs in the background and is not awaited, so this method returns before the
                // upload finishes. Any failure is only logged, and the file then stays for a later
                // call.
                Task.Run(() =>
                {
                    try
                    {
                        // The XML is parsed back into the same two dictionaries WriteFile used.
                        // The Date and SUM values are not read: WriteXmlElements regenerates both
                        // from the current time.
                        var contentXml = System.Xml.Linq.XElement.Load(tmpFilePath);
                        var appInfo = new Dictionary<string, string>()
                        {
                            {"Version", contentXml?.Element("Version")?.Value},
                            {"OSVersion", contentXml?.Element("OSVersion")?.Value},
                            {"Locale", contentXml?.Element("Locale")?.Value},
                            {"ID", contentXml?.Element("ID")?.Value}
                        };

                        var deviceInfo = new Dictionary<string, object>();
                        // Only the layout WriteXmlElements produces is accepted. If the attributes
                        // differ, deviceInfo stays empty and only the app fields are posted.
                        if (contentXml?.Element("Encrypted")?.Attribute("C")?.Value == "N")
                        {
                            var applicationElement = contentXml?.Element("Encrypted").Element("Application");
                            if (applicationElement?.Attribute("Name")?.Value== "SELPHY")
                            {
                                // Flattens the children of every V3.0.0 wrapper into one sequence,
                                // because WriteXmlElements puts each device value in its own
                                // wrapper.
                                var pairElements = applicationElement?.Elements("V3.0.0")?.Select(item => item)?.Elements();
                                // ProgressDays is skipped because WriteXmlElements always writes
                                // it again. Duplicate element names make ToDictionary throw; the
                                // exception is caught below and the file is kept.
                                deviceInfo = pairElements?.Where(pair => pair.Name.ToString() != "ProgressDays")?
                                                          .Select(pair => (pair.Name.ToString(), (object)pair.Value ))?
                                                          .ToDictionary(q => q.Item1, q => q.Item2);
                            }
                        }

                        // The XML is rebuilt in memory, not sent from the file as stored, so it
                        // carries a fresh date and a checksum that matches it.
                        var builder = new StringBuilder();
                        var writer = XmlWriter.Create(builder);
                        PrinterLogger.WriteXmlElements(writer, deviceInfo, appInfo);
                        writer.Close();

                        // The upload base address comes from the address settings, with the
                        // literal as the fallback when no setting exists.
                        if (PrinterLogger.PostToServer(FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_PRINTERLOG_URL", "https://logserver.example/pesp"), builder.ToString()))
                        {
                            // The file is removed only when the server's RETURN_CODE is 0, so any
                            // failed attempt can be retried by calling this method again.
                            FileEx.DeleteFile(tmpFilePath);
                        }
                    }
                    catch (Exception exception)
                    {
                        DebugLog.Error(null, exception);
                    }
                });
            }
        }

        /// <summary>
        /// Cancel post printer log to the server
        /// </summary>
        public static void Cancel()
        {
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != PrinterType.CP1500)
            {
                return;
            }
            // Both the watchdog in GetInfo and outside callers reach this, and it aborts every
            // request pending on the shared client, including log-server requests.
            HttpUtils.CancelPendingRequests(_httpClient);
        }

        /// <summary>
        /// Writes printer log to the xmlwriter.
        /// </summary>
        /// <param name="writer">xmlwriter</param>
        /// <param name="deviceInfo">printer log info</param>
        /// <param name="appInfo">app log info</param>
        private static void WriteXmlElements(XmlWriter writer, Dictionary<string, object> deviceInfo, Dictionary<string, string> appInfo)
        {
            // The order of the fields written below must match the order of concatenation in
            // CreateAllValueString, or the SUM attribute will not match the content.
            writer.WriteStartElement("SelnevelICP");

            var now = DateTime.Now;
            var dateValue = now.ToString("yyyy-MM-ddTHH:mm:ssK");
            // The checksum covers the same date string written to the Date element, so both must
            // come from this one DateTime.Now read.
            var md5Hash = CoreUtils.CreateMD5Hash(CreateAllValueString(dateValue, deviceInfo, appInfo)).ToUpper();
            writer.WriteAttributeString("SUM", md5Hash);
            // Version
            writer.WriteElementString("Version", appInfo["Version"]);
            // OSVersion
            writer.WriteElementString("OSVersion", appInfo["OSVersion"]);
            // Date
            writer.WriteElementString("Date", dateValue);
            // Locale
            writer.WriteElementString("Locale", appInfo["Locale"]);
            // ID
            writer.WriteElementString("ID", appInfo["ID"]);
            // Encrypted
            writer.WriteStartElement("Encrypted");
            writer.WriteAttributeString("C", "N");
            // Application
            writer.WriteStartElement("Application");
            writer.WriteAttributeString("Name", "SELPHY");
            // V3.0.0
            writer.WriteStartElement("V3.0.0");
            // The fixed text "90" is also appended in CreateAllValueString. Changing one without
            // the other breaks the checksum.
            writer.WriteElementString("ProgressDays", "90");
            writer.WriteEndElement();
            // Each pair gets its own V3.0.0 wrapper. A key found in neither the keys nor the
            // values of PrinterElementNamesV300 produces an empty wrapper and adds nothing to the
            // checksum.
            foreach (var pair in deviceInfo)
            {
                writer.WriteStartElement("V3.0.0");
                // Raw JSON keys from GetInfo are renamed to their mapped XML names. Keys that
                // already equal a mapped name, as when the file is reloaded in PostToServer, fall
                // to the next branch and keep their name.
                if (PrinterLogXml.PrinterElementNamesV300.ContainsKey(pair.Key))
                {
                    writer.WriteElementString(PrinterLogXml.PrinterElementNamesV300[pair.Key],
                                              PrinterLogger.GetJsonValueString(pair.Value));
                }
                else if (PrinterLogXml.PrinterElementNamesV300.ContainsValue(pair.Key))
                {
                    // Values reloaded from XML are already plain strings, so ToString is enough
                    // and no JSON array formatting applies.
                    writer.WriteElementString(pair.Key, pair.Value.ToString());
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// create all value to string
        /// </summary>
        /// <param name="dateValue">date value</param>
        /// <param name="deviceInfo">device info</param>
        /// <param name="appInfo">app info</param>
        private static string CreateAllValueString(string dateValue, Dictionary<string, object> deviceInfo, Dictionary<string, string> appInfo)
        {
            // The input to the checksum is the plain concatenation of all values with no
            // separators, in the same order and with the same filters as WriteXmlElements.
            var buffer = new StringBuilder();
            buffer.Append(appInfo["Version"]);
            buffer.Append(appInfo["OSVersion"]);
            buffer.Append(dateValue);
            buffer.Append(appInfo["Locale"]);
            buffer.Append(appInfo["ID"]);
            buffer.Append("90");
            foreach (var pair in deviceInfo)
            {
                if (PrinterLogXml.PrinterElementNamesV300.ContainsKey(pair.Key))
                {
                    buffer.Append(PrinterLogger.GetJsonValueString(pair.Value));
                }
                else if (PrinterLogXml.PrinterElementNamesV300.ContainsValue(pair.Key))
                {
                    buffer.Append(pair.Value.ToString());
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Get Json value string
        /// </summary>
        /// <param name="jsonValue">Json value</param>
        /// <returns>Json value string</returns>
        private static string GetJsonValueString(object jsonValue)
        {
            string jsonValueString;
            // Values from the printer JSON can be JArray objects whose ToString is indented across
            // several lines; other values use their plain ToString.
            if (jsonValue is JArray)
            {
                jsonValueString = jsonValue.ToString();
                // Example: the array [1,2] prints with line breaks and indentation; removing "\n"
                // and spaces gives "[1,2]". Spaces inside string elements are removed too, so ["a
                // b"] becomes ["ab"].
                jsonValueString = jsonValueString.Replace("\n", "");
                jsonValueString = jsonValueString.Replace(" ", "");
            }
            else
            {
                jsonValueString = jsonValue.ToString();
            }

            return jsonValueString;
        }

        /// <summary>
        /// post to server printer log
        /// </summary>
        /// <param name="uriString">uri stirng</param>
        /// <param name="contentXml">contents</param>
        /// <returns>result(true:success,false:fail)</returns>
        private static bool PostToServer(string uriString, string contentXml)
        {
            // Success means the open step answered 200, a session ID came back, the put returned
            // 200, and its RETURN_CODE was 0. A redirect hands the decision to a recursive call
            // against the new address.
            var result = false;
            string id = null;

            try
            {
                using (var response = PrinterLogger.OpenLogServer(uriString))
                {
                    if (response == null)
                    {
                        return result;
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var allHistory = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // The body is a list of CRLF-separated tag/value pairs. For example
                        // "[RETURN_CODE]\r\n0\r\n[ID]\r\nxyz\r\n" splits into 5 lines, and the
                        // loop reads the pairs at index 0 and 2.
                        var lines = allHistory.Split(new string[] {"\r\n"}, StringSplitOptions.None);

                        // Stopping at Length - 1 ensures lines[index + 1] exists, so a trailing
                        // tag without a value is ignored.
                        for (var index = 0; index < lines.Length - 1; index += 2)
                        {
                            if (lines[index] == "[RETURN_CODE]")
                            {
                                // not collected
                                if (lines[index + 1] != "0")
                                {
                                    return result;
                                }
                            }
                            else if (lines[index] == "[ID]")
                            {
                                id = lines[index + 1];
                            }
                        }

                        // Without a session ID there is nothing to send to or cancel, so the
                        // upload fails and the file is kept.
                        if (string.IsNullOrEmpty(id))
                        {
                            return result;
                        }

                        // The session ID returned by the open step is passed as the JSESSIONID
                        // cookie, which ties the put to that session.
                        using (var sendResponse = PrinterLogger.SendLogServer(uriString, id, contentXml))
                        {
                            if (sendResponse == null || sendResponse.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                if (!string.IsNullOrEmpty(id))
                                {
                                    // The server is told to drop the open session. Its response is
                                    // disposed at once and not checked.
                                    using (var cancelResponse = PrinterLogger.CancelLogServer(uriString, id))
                                    {
                                    }
                                }
                                return result;
                            }
                            // The put response uses the same tag/value layout, and only its first
                            // RETURN_CODE decides the result.
                            var sendAllHistory = sendResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            var sendLines = sendAllHistory.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                            for (var index = 0; index < sendLines.Length - 1; index += 2)
                            {
                                if (sendLines[index] != "[RETURN_CODE]") continue;
                                result = sendLines[index + 1] == "0";
                                break;
                            }
                        }
                    }
                    else if ((response.StatusCode == System.Net.HttpStatusCode.Moved) ||
                             (response.StatusCode == System.Net.HttpStatusCode.Found) ||
                             (response.StatusCode == System.Net.HttpStatusCode.RedirectMethod) ||
                             (response.StatusCode == System.Net.HttpStatusCode.RedirectKeepVerb))
                    {
                        string redirectUrl = null;
                        // The new address is read from a "Location:" tag/value pair in the
                        // response body, not from the HTTP Location header.
                        var redirectContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        var redirectLines = redirectContent.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        for (var index = 0; index < redirectLines.Length - 1; index += 2)
                        {
                            if (redirectLines[index] != "Location:")
                            {
                                continue;
                            }

                            redirectUrl = redirectLines[index + 1];
                            break;
                        }

                        if (!string.IsNullOrEmpty(redirectUrl))
                        {
                            // The whole handshake, including the open step's retries, repeats
                            // against the new address, and its result becomes this call's result.
                            result = PostToServer(redirectUrl, contentXml);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugLog.Error(null, exception);
                // id is set only after the open step succeeds, so an exception before that point
                // does not send a cancel request.
                if (!string.IsNullOrEmpty(id))
                {
                    using (var cancelResponse = PrinterLogger.CancelLogServer(uriString, id))
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// First time communication Log Server
        /// </summary>
        /// <param name="uriString">access uri</param>
        /// <returns>Response</returns>
        private static HttpResponseMessage OpenLogServer(string uriString)
        {
            // The service name appears both in the path and in the X-Service header. The HOST
            // header is set to the URI authority, such as host:port.
            var uri = new Uri(uriString + "/GetProhVerListSc");
            var authority = uri.Authority;
            var headers = new Dictionary<string, string>
            {
                { "Accept", "text/plain" },
                { "HOST", authority },
                { "X-Service", "GetProhVerListSc" }
            };

            // With the retries below, there are at most 1 + (RetryMaxCount - 1) = 5 requests, with
            // a 3 s pause before each retry.
            var response = HttpUtils.HttpPostRequestNoAuthentiation(_httpClient, uri, headers);
            // A 200 or one of the four redirect statuses stops the retries, because the caller
            // handles redirects itself.
            for (var index = 0; index <= RetryMaxCount - 2; index++)
            {
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK ||
                        response.StatusCode == System.Net.HttpStatusCode.Moved ||
                        response.StatusCode == System.Net.HttpStatusCode.Found ||
                        response.StatusCode == System.Net.HttpStatusCode.RedirectMethod ||
                        response.StatusCode == System.Net.HttpStatusCode.RedirectKeepVerb)
                    {
                        break;
                    }
                    else
                    {
                        // A rejected response is disposed before it is replaced, so only the
                        // returned one is left for the caller to dispose.
                        response.Dispose();
                    }
                }
                // This blocks the calling thread; it runs inside the background task started by
                // the public PostToServer.
                Thread.Sleep(RetrySleepTime);
                response = HttpUtils.HttpPostRequestNoAuthentiation(_httpClient, uri, headers);
            }
            // After the last retry the response is returned whatever its status, or null, and the
            // caller checks it again.
            return response;
        }

        /// <summary>
        /// Send Log Server
        /// </summary>
        /// <param name="uriString">access uri</param>
        /// <param name="id">id</param>
        /// <param name="contentXml">printer log contents xml</param>
        /// <returns>Response</returns>
        private static HttpResponseMessage SendLogServer(string uriString, string id, string contentXml)
        {
            
            // The XML is sent form-urlencoded as the PLI field, together with a TIMESTAMP in local
            // time, encoded with the same custom routine.
            var uri = new Uri(uriString + "/PutLogFileSc");
            var authority = uri.Authority;
            // ToPespUrlEncode is used instead of a standard form encoder so that the set of
            // characters left unescaped is exactly the one it defines.
            var paramToEncordXmlValue = PrinterLogger.ToPespUrlEncode(contentXml);
            var paramToEncordNowValue = PrinterLogger.ToPespUrlEncode(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

            var customParam = $"PLI={paramToEncordXmlValue}&TIMESTAMP={paramToEncordNowValue}";
            var customParamLength = Encoding.UTF8.GetByteCount(customParam);

            using (var httpContent = new ByteArrayContent(Encoding.UTF8.GetBytes(customParam)))
            {
                httpContent.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // Content-Length is the UTF-8 byte count of the same string that fills the body,
                // so it matches the bytes sent even with non-ASCII text.
                httpContent.Headers.Add("Content-Length", customParamLength.ToString());
                var headers = new Dictionary<string, string>
                {
                    {"Accept", "text/plain"},
                    {"HOST", authority},
                    {"X-File", "1"},
                    {"X-Service", "PutLogFileSc"},
                    {"Cookie", "JSESSIONID=" + id}
                };

                var response = HttpUtils.HttpPostRequestNoAuthentiation(_httpClient, uri, headers, httpContent);
                return response;
            }
        }

        /// <summary>
        /// Cancel Log Server
        /// </summary>
        /// <param name="uriString">access uri</param>
        /// <param name="id">id</param>
        /// <returns>Response</returns>
        private static HttpResponseMessage CancelLogServer(string uriString, string id)
        {
            // Ends the server session opened by OpenLogServer; it is called only after a failed
            // put or an exception once an ID exists.
            var uri = new Uri(uriString + "/CancelSc");
            var authority = uri.Authority;
            var headers = new Dictionary<string, string>
            {
                { "Accept", "text/plain" },
                { "HOST", authority },
                { "X-FILE", "0" },
                { "X-Service", "CancelSc" },
                { "Cookie", "JSESSIONID=" + id }
            };
            var response = HttpUtils.HttpPostRequestNoAuthentiation(_httpClient, uri, headers);
            return response;
        }

        /// <summary>
        /// url encode function for PESP.
        /// </summary>
        /// <param name="str">string</param>
        /// <returns>encoded string</returns>
        private static string ToPespUrlEncode(string str)
        {
            // Strings are built by repeated concatenation, so the cost grows with the square of
            // the input length for large XML bodies.
            var encodedString = "";
            var length = str.Length;
            var escapeCharacter = "-_.!^*'()\0";
            for (var index = 0; index < length; index++)
            {
                var ch = str[index];
                // char.IsLetterOrDigit also accepts non-ASCII letters and digits, which are kept
                // unescaped. The listed punctuation and '\0' are kept as is too.
                if (char.IsLetterOrDigit(ch) || escapeCharacter.Contains(ch.ToString()))
                {
                    encodedString += ch;
                }
                else if (ch == ' ')
                {
                    encodedString += "+";
                }
                else
                {
                    // Each other character is encoded on its own; for example "a b/c" becomes
                    // "a+b%2Fc".
                    encodedString += System.Net.WebUtility.UrlEncode(ch.ToString());
                }
            }
            return encodedString;
        }

        /// <summary>
        /// Only PrinterType.CP1500 has a log file name. Every other type yields an empty string,
        /// which makes WriteFile and PostToServer stop.
        /// </summary>
        private static string GetPrinterLogFileName(PrinterType printerType)
        {
            string filename;
            switch (printerType)
            {
                case PrinterType.QX10:
                case PrinterType.Unknown:
                    filename = string.Empty;
                    break;
                case PrinterType.CP1500:
                    filename = CP1500PrinterLogName;
                    break;
                default:
                    filename = string.Empty;
                    break;
            }
            return filename;
        }

        private static Dictionary<string, string> GetAppInfo()
        {
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != PrinterType.CP1500)
            {
                return new Dictionary<string, string>();
            }
            // The Version values are fixed per platform: Android gets one value, and every other
            // platform gets the other value and is labelled iOS.
            var version = (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android) ? "19100" : "18100";
            var osVersion = (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android) ? "Android " : "iOS ";
            osVersion = $"{osVersion}{FENLEDEX.Models.AppInfo.AppInfo.OSVersion}";
            // Both a missing preference and an empty one end up as an empty Locale element.
            var locale = PreferenceUtil.Load("LocaleInfo", "");
            if (string.IsNullOrEmpty(locale))
            {
                locale = "";
            }
            var id = "";
            var appUuid = PreferenceUtil.Load("AppUuid", "");
            if (!string.IsNullOrEmpty(appUuid))
            {
                // The stored UUID is wrapped in braces; when none is stored, ID stays empty and is
                // still written and included in the checksum.
                id = "{" + appUuid + "}";
            }

            return new Dictionary<string, string>
            {
                {"Version", version},
                {"OSVersion", osVersion},
                {"Locale", locale},
                {"ID", id}
            };
        }

    }
}
