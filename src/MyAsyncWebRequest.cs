using System;
using System.IO;
using System.Net;

namespace garmetec
{
	// Laedt Webinhalt per Request asynchron
	public class MyAsyncWebRequest
	{
		private const int BUFFER_SIZE = 1024;

		// Aktueller Zustand des Loaders
		public enum MyAsyncWebrequestState
		{
			Started,	// Loader wurde gerade gestartet
			Loading,	// Response wurde vom Server initiiert
			Finished,	// Alle Daten wurden vom Server gelesen
			Error		// Fehler beim Lesen
		}

		// Der Request an den Server
		private WebRequest _request;
		// Falls Aktivitaet abgebrochen wird, kann Loader gestoppt werden (erspart undefinierte Zustaende beim Programmende)
		private bool _stopped;
		// Die bisher geladenen Daten in einem Stream
		private MemoryStream _memoryStream = new MemoryStream();
		// Temporaere Puffer
		private byte[] _buffer = new byte[BUFFER_SIZE];
		// Der Responsestream vom Server
		private Stream _responseStream;
		// der Zustand des Loaders
		private MyAsyncWebrequestState _state;
		// Wird bei jedem Callback aktualisiert, damit inaktive Loader erkannt werden koennen
		private DateTime _lastUpdate = DateTime.Now;

		// Konstruktor, der auch den Ladevorgang aktiviert
		public MyAsyncWebRequest(string aUrl)
		{
			Uri lUri = new Uri(aUrl);

			_request = WebRequest.Create(lUri);

			// The request starts in the constructor; callers poll State, IsFinished and LastUpdate
			// instead of receiving a callback.
			_request.BeginGetResponse(RespCallback, this);
			_lastUpdate = DateTime.Now;
		}

		// Response wurde vom Server erstellt
		private static void RespCallback(IAsyncResult ar)
		{
			MyAsyncWebRequest state = (MyAsyncWebRequest)ar.AsyncState;

			var request = state._request;
			// A stopped loader keeps its state, so Started or Loading may remain; the response it
			// no longer reads is closed.
			if (state._stopped)
			{
				try { request.EndGetResponse(ar).Close(); } catch (Exception) { }
				return;
			}

			state._lastUpdate = DateTime.Now;
			state._state = MyAsyncWebrequestState.Loading;

			try
			{
				// Speicher den Responsestream in den Loader
				var webResponse = request.EndGetResponse(ar);
				state._responseStream = webResponse.GetResponseStream();
				// und fordert, dass der eigentliche Callback vom Lesen gerufen wird
				state._responseStream.BeginRead(state._buffer, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), state);
			}
			catch (Exception)
			{
				state._state = MyAsyncWebrequestState.Error;
			}

			state._lastUpdate = DateTime.Now;
		}

		// Callback, wenn die Daten da sind. Hier werden alle Daten in den internen Streammspeicher abgelegt
		private static void ReadCallBack(IAsyncResult ar)
		{
			MyAsyncWebRequest state = (MyAsyncWebRequest) ar.AsyncState;

			state._lastUpdate = DateTime.Now;

			try
			{
				// Aktuelle Bytezahl holen
				var bytesRead = state._responseStream.EndRead(ar);
				// Wenn noch Daten vorhanden sind, werden sie kopiert, und der neue Callback initiiert
				if (bytesRead > 0)
				{
					state._memoryStream.Write(state._buffer, 0, bytesRead);
					// MemoryStream is written from a background callback while it can be read
					// through the property; callers should wait for Finished.
					state._responseStream.BeginRead(state._buffer, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), state);
				}
				// Ansonsten ist es fertig
				else
	            {
					// A zero-byte read marks end of data; only then is the state Finished.
					state._responseStream.Close();
					state._state = MyAsyncWebrequestState.Finished;
				}
			}
			catch (Exception)
			{
				// Any read failure ends the chain and closes the stream, and data loaded so far
				// stays in the memory stream.
				state._responseStream.Close();
				state._state = MyAsyncWebrequestState.Error;
			}
		}

        // Neuer Zustand. Hier am besten nicht auf Finish abfragen, sondern auch Errror mit einbeziehen
		public MyAsyncWebrequestState State
		{
			get { return _state; }
		}

		// Die bisher geladenen Daten im Memorystream holen
		public MemoryStream MemoryStream
		{
			get
			{
				return _memoryStream;
			}
		}

		// Die empfangenen Daten sind fertig
		public bool IsFinished
		{
			get { return _state == MyAsyncWebrequestState.Finished; }
		}

		// Update der Zeit dieses Laders
		public DateTime LastUpdate
		{
			get { return _lastUpdate; }
		}

		// Abbruch des Ladevorgangs
		public bool Stopped
		{
			set { _stopped = value; }
		}
	}
}
