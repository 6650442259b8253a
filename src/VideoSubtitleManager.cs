/*
 * Turns subtitle text into signing animation. Process, a coroutine, pulls each {...} object apart,
 * then decrypts each sign and loads it into the given timelines. Shared static offsets order
 * concurrent Process calls, and the callback given to Prepare fires once the offset set through
 * SetLastOffset is reached. Prepare must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using Soltavia.Lib.Util;

public class VideoSubtitleManager
{
	public delegate void SubtitleDoneDelegate();

	static int currentOffset;
	static SubtitleDoneDelegate onCompleteMethod;
	static SimpleJalralorTimelines timelines;
	static string cryptoKey;

	public static int LastOffset = -1;

	public static void Prepare(SubtitleDoneDelegate onSubtitleDone, string chaveCriptografia)
	{
		currentOffset = 0;
		LastOffset = -1;
		onCompleteMethod = onSubtitleDone;
		cryptoKey = chaveCriptografia;
	}

	public static void SetLastOffset(int value)
	{
		// If the final offset has already been reached, completion fires here; otherwise Process
		// fires it when it gets there.
		if(currentOffset == value)
			onCompleteMethod();
		else LastOffset = value;
	}

	public static void Finish()
	{
	}

	public static IEnumerator Process(string subtitle, SimpleJalralorTimelines timelines, int myOffset, int delta)
	{
		List<VideoSubtitleItem> phrases = new List<VideoSubtitleItem>();
		int ticksPerFrame = 1;
		int currentTick = 0;
		string translationTag = "translation\":\"";

		// The lazy match ends at the first closing brace, so each object must be flat.
		MatchCollection matches = Regex.Matches(subtitle, "\\{(.*?)}");
		yield return new WaitForEndOfFrame();

		foreach(Match m in matches)
		{
			string json = m.Value;
			yield return new WaitForEndOfFrame();

			Match match = Regex.Match(json, "(translation\":\")(.*?)(?=\")");
			string content = json.Substring(match.Index + translationTag.Length, match.Length - translationTag.Length);
			yield return new WaitForEndOfFrame();

			// Cuts the object just before the translation key, dropping the comma and quote before
			// it, then closes it. This leaves JSON holding start, end and simplifiedPhrase.
			json = json.Substring(0, match.Index - 2) + "}";
			phrases.Add(new VideoSubtitleItem(json, content));
			yield return new WaitForEndOfFrame();
		}

		// Each call waits for its turn: with offsets 0, 10 and 20 and a delta of 10, the second
		// call starts loading once the first has added 10.
		while(currentOffset != myOffset)
			yield return new WaitForEndOfFrame();

		foreach(VideoSubtitleItem item in phrases)
		{
			string sign = UtilCriptografia.DecriptografarAES(item.Sign, cryptoKey, "SALT_PLACEHOLDER", "SHA1", 2, "IV_PLACEHOLDER_16", 256, true);
			// Each sign is placed at its start time, with a length of end minus start.
			SimpleTimelineLoader.Load(sign, timelines, item.frase, item.end - item.start, item.start);

			if(++currentTick >= ticksPerFrame)
			{
				yield return new WaitForEndOfFrame();
				currentTick = 0;
			}
		}

		// Hands the turn to the call whose offset is myOffset plus delta; completion fires once the
		// offset set by SetLastOffset is reached.
		currentOffset += delta;
		if(currentOffset == LastOffset)
			onCompleteMethod();
	}

	class VideoSubtitleItem
	{
		public float start;
		public float end;
		public string frase;
		public string Sign;

		public VideoSubtitleItem(string json, string sign)
		{
			JSONNode node = JSON.Parse(json);
			start = node["start"].AsFloat;
			end = node["end"].AsFloat;
			frase = node["simplifiedPhrase"].Value;
			Sign = sign;
		}
	}

	public class SubtitlePhrase
	{
		public string phrase;
		public float startTime;
		public float endTime;

		public SubtitlePhrase(string _phrase, float _startTime, float _endTime)
		{
			phrase = _phrase;
			startTime = _startTime;
			endTime = _endTime;
		}
	}
}
