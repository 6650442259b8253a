/*
 * Sends error reports to a web service. Create drops repeats of the same class, method and
 * message, then spawns a GameObject with a new ErrorReporter. That reporter's Start coroutine
 * posts the collected fields plus any shared extra fields and keeps the reply in response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class ErrorReporter : MonoBehaviour {

	public const string URL_End = "/AutoService.svc/InsertErrorLog";

	private static Dictionary<string, int> AlreadySent = new Dictionary<string,int>();

	public static bool DisableReports = false;
	static string URL = string.Empty;

	public static void Create(string className, string methodName, string message, string url) {
		if(DisableReports) return;
		// The shared URL is overwritten on every call and read later by each pending reporter.
		URL = url + URL_End;
		string md5 = CalculateMD5Hash(className + methodName + message);

		// The first occurrence is sent; later ones are only counted, except the 500th, which is
		// sent again with "(500+) " before the method name.
		if(AlreadySent.ContainsKey(md5)) {
			AlreadySent[md5]++;
			if(AlreadySent[md5]==500) methodName = "(500+) "+methodName;
			else return;
		} else {
			AlreadySent[md5] = 1;
		}

		GameObject g = new GameObject();
		g.name = "reporter: "+className;
		ErrorReporter r = g.AddComponent<ErrorReporter>();
		// fields is filled right after AddComponent, before Unity calls Start, so the coroutine
		// sees all four entries.
		r.fields = new Dictionary<string, string>();

		r.fields.Add("class", className);
		r.fields.Add("method", methodName);
		r.fields.Add("message", message);
		r.fields.Add("stackTrace", StackTraceUtility.ExtractStackTrace());
	}
	private static string CalculateMD5Hash(string input)
	{
		MD5 md5 = System.Security.Cryptography.MD5.Create();
		// ASCII encoding maps non-ASCII characters to '?'. The hash is written as uppercase hex,
		// two digits per byte.
		byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("X2"));
		}
		return sb.ToString();
	}
	
	[Multiline]
	public string msg;

	[Multiline]
	public string response;

	private Dictionary<string, string> fields;

	private static Dictionary<string, string> extraFields;
	/// <summary>
	/// Extra fields go into every later report; setting an existing key overwrites its value.
	/// </summary>
	public static void AddExtraField(string field, string text) {
		if(extraFields == null) extraFields = new Dictionary<string, string>();
		if(extraFields.ContainsKey(field)) extraFields[field] = text;
		else extraFields.Add(field, text);
	}
	IEnumerator Start () {
		WWWForm form = new WWWForm();
		msg = string.Empty;

		foreach(KeyValuePair<string, string> kvp in fields) {
			form.AddField(kvp.Key, kvp.Value);
			msg += kvp.Key+": "+kvp.Value+ System.Environment.NewLine + System.Environment.NewLine;
		}
		if(extraFields != null)
		foreach(KeyValuePair<string, string> kvp in extraFields) {
			form.AddField(kvp.Key, kvp.Value);
			msg += kvp.Key+": "+kvp.Value+ System.Environment.NewLine + System.Environment.NewLine;
		}
		WWW w = new WWW(URL, form);
		yield return w;
		// response holds either the reply text or the error text prefixed with "[error] ".
		if(string.IsNullOrEmpty(w.error)) {
			response = w.text;
		} else {
			response = "[error] "+w.error;
		}
	}
}
