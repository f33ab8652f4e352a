/*
 * Parses a JSON list of key/value pairs into event date ranges and GameConfig flags. It then
 * answers whether an event is running by comparing server time against those ranges. EventTime
 * entries live in the static eventTimes list and are created on first lookup by GetEventTime,
 * which both parsing and the queries use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace IdleDefense
{
	public class ServerConfig 
	{
		public static List<EventTime> eventTimes = new List<EventTime>();

		public ServerConfig ()
		{
		}

		[System.Serializable]
		public class KeyValue {
			public string key;
			public string value;
		}

		public static void InitConfig(string pJson) {
			List<KeyValue> keyValues = JsonHelper.getJsonList<KeyValue>(pJson);

			// The list is rebuilt on every call, so ranges from an earlier config are dropped.
			eventTimes = new List<EventTime>();

			for(int i = 0; i < keyValues.Count; i++) {
				string key = keyValues[i].key;
				string value = keyValues[i].value;

				switch(key) {
				case "christmas_date_start": {
						// A failed parse writes DateTime.MinValue. If start and end both stay at
						// that value, the strict comparisons in the queries never match, so the
						// event is never active.
						DateTime.TryParse(value, out GetEventTime((int) EventType.CHRISTMAS).start);
						break;
					}
				case "christmas_date_end": {
						DateTime.TryParse(value, out GetEventTime((int) EventType.CHRISTMAS).end);
						break;
					}
				case "easter_date_start": {
						DateTime.TryParse(value, out GetEventTime((int) EventType.EASTER).start);
						break;
					}
				case "easter_date_end": {
						DateTime.TryParse(value, out GetEventTime((int) EventType.EASTER).end);
						break;
					}
				case "email_to": {
						GameConfig.emailTo = value;
						break;
					}
				case "email_cc_to": {
						GameConfig.emailCCTo = value;
						break;
					}
				case "enable_fabric_event": {
						// A value that does not parse sets the flag to false.
						bool.TryParse(value, out GameConfig.enableFabricEvent);
						break;
					}
				case "enable_world_boss": {
						bool.TryParse(value, out GameConfig.enableWorldBoss);
						break;
					}
				}
			}
			eventTimes.Sort();
		}

		public static EventTime GetEventTime(int pId) {
			for(int i = 0; i < eventTimes.Count; i++) {
				if(eventTimes[i].id == pId) {
					return eventTimes[i];
				}
			}
			EventTime newTime = new EventTime(pId);
			eventTimes.Add(newTime);
			return newTime;
		}

		public static EventTime GetCurrentEvent() {
			DateTime? time = RServer.getCurrentTime();
			if(time == null) {
				return null;
			}

			for(int i = 0; i < eventTimes.Count; i++) {
				// Returns the first range, in the order left by Sort, that strictly contains the
				// server time. The boundary instants themselves do not count.
				if(time > eventTimes[i].start && time < eventTimes[i].end) {
					return eventTimes[i];
				}
			}
			return null;
		}

		public static bool IsChristmas() {
			DateTime? time = RServer.getCurrentTime();
			if(time == null) {
				return false;
			}
			EventTime christmas = GetEventTime((int) EventType.CHRISTMAS);
			return (time > christmas.start && time < christmas.end);
		}

		public static bool IsEaster() {
			DateTime? time = RServer.getCurrentTime();
			if(time == null) {
				return false;
			}
			EventTime christmas = GetEventTime((int) EventType.EASTER);
			return (time > christmas.start && time < christmas.end);
		}
	}
}
