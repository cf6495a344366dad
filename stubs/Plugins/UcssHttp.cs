// Stand-in for the UCSS HTTP download library (Ucss.UCSS.HTTP): a real HTTP GET through
// HttpClient; its callbacks run on the frame loop through Engine.Post.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Ucss
{
	public delegate void EventHandlerHTTPBytes(byte[] bytes, string transactionId);
	public delegate void EventHandlerServiceError(string error, string transactionId);
	public delegate void EventHandlerServiceTimeOut(string transactionId);

	public static class UCSS
	{
		public static class HTTP
		{
			private static readonly HttpClient client = new HttpClient();
			private static readonly Dictionary<string, CancellationTokenSource> transactions = new Dictionary<string, CancellationTokenSource>();

			// Starts the download and gives its transaction id; timeOut is in seconds.
			public static string GetBytes(string url, EventHandlerHTTPBytes onCompleted, EventHandlerServiceError onError, EventHandlerServiceTimeOut onTimeOut, int timeOut)
			{
				string id = Guid.NewGuid().ToString("N");
				var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut > 0 ? timeOut : 100));
				lock(transactions) transactions[id] = cts;
				Task.Run(async () =>
				{
					try
					{
						using(HttpResponseMessage response = await client.GetAsync(url, cts.Token))
						{
							byte[] bytes = await response.Content.ReadAsByteArrayAsync(cts.Token);
							if(response.IsSuccessStatusCode) Engine.Post(() => { if(onCompleted != null) onCompleted(bytes, id); });
							else Engine.Post(() => { if(onError != null) onError("HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase, id); });
						}
					}
					catch(OperationCanceledException)
					{
						if(Live(id)) Engine.Post(() => { if(onTimeOut != null) onTimeOut(id); });
					}
					catch(Exception e)
					{
						if(Live(id)) Engine.Post(() => { if(onError != null) onError(e.Message, id); });
					}
				});
				return id;
			}

			// Forgets the transaction, cancelling it if it still runs.
			public static void RemoveTransaction(string transactionId)
			{
				CancellationTokenSource cts;
				lock(transactions)
				{
					if(transactionId == null || !transactions.TryGetValue(transactionId, out cts)) return;
					transactions.Remove(transactionId);
				}
				cts.Cancel();
			}

			private static bool Live(string id)
			{
				lock(transactions) return transactions.ContainsKey(id);
			}
		}
	}
}
