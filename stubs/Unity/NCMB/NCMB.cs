// Stand-in for the NIFCLOUD mobile backend SDK (NCMB): objects are saved to an in-memory store with a
// new random object id; cloud scripts (the receipt verifiers) refuse, as there is no paid billing here.
using System;
using System.Collections.Generic;

namespace NCMB {
	public delegate void NCMBCallback(NCMBException error);

	public delegate void NCMBExecuteScriptCallback(byte[] result, NCMBException error);

	public class NCMBException : Exception {
		public NCMBException(string message) : base(message) { }
	}

	public static class NCMBSettings {
		public static string ApplicationKey { get; set; }
		public static string ClientKey { get; set; }
	}

	public class NCMBObject {
		/// <summary>Every saved object, by object id.</summary>
		private static readonly Dictionary<string, NCMBObject> saved = new Dictionary<string, NCMBObject>();
		private static readonly Random random = new Random();
		private const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ClassName { get; private set; }
		public string ObjectId { get; private set; }

		public NCMBObject(string className) { ClassName = className; }

		public void Add(string key, object value) { fields.Add(key, value); }

		/// <summary>Stores the object (a new one gets a random 16-character id) and calls back with no error.</summary>
		public void SaveAsync(NCMBCallback callback) {
			if (ObjectId == null) {
				char[] id = new char[16];
				for (int i = 0; i < id.Length; i++) id[i] = IdChars[random.Next(IdChars.Length)];
				ObjectId = new string(id);
			}
			saved[ObjectId] = this;
			UnityEngine.Debug.Log("NCMB: saved " + ClassName + " object " + ObjectId);
			if (callback != null) callback(null);
		}
	}

	public class NCMBScript {
		public enum MethodType { POST, PUT, GET, DELETE }

		private readonly string scriptName;
		private readonly MethodType method;

		public NCMBScript(string scriptName, MethodType method) {
			this.scriptName = scriptName;
			this.method = method;
		}

		/// <summary>The scripts check store receipts; no purchase is ever paid here, so each call is refused.</summary>
		public void ExecuteAsync(IDictionary<string, object> header, IDictionary<string, object> body, IDictionary<string, object> query, NCMBExecuteScriptCallback callback) {
			callback(null, new NCMBException(method + " " + scriptName + " refused: no paid billing here"));
		}
	}
}
