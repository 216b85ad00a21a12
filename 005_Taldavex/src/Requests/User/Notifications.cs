/* AUTO GENERATED. ANY CHANGES WILL BE OVERWRITTEN. */
using System;
using Taldavex;

namespace Taldavex.Requests.User
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Taldavex:user-notifications", "0.0.1")]
	static public class Notifications
	{
		static public Request<System.Collections.Generic.Dictionary<string, object>> NotificationRequest(string userId, System.Collections.Generic.ICollection<string> targetIds, long ttl, string type1, string type2, System.Collections.Generic.Dictionary<string, object> content)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/r/notification/", Uri.EscapeDataString(userId) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("targetIds", targetIds);
			bodyObject.Add("ttl", ttl);
			bodyObject.Add("type1", type1);
			bodyObject.Add("type2", type2);
			bodyObject.Add("content", content);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("POST", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendNotificationRequest(IContext ctx, string userId, System.Collections.Generic.ICollection<string> targetIds, long ttl, string type1, string type2, System.Collections.Generic.Dictionary<string, object> content)
		{
			var request = NotificationRequest(userId, targetIds, ttl, type1, type2, content);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> GetFilteredNotificationsRequest(string userId, string targetId, long since)
		{
			string uri;
			System.Collections.Generic.Dictionary<string, object> bodyObject;
			uri = string.Join(string.Empty, new string[] { "/r/notification/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(targetId) });
			bodyObject = new System.Collections.Generic.Dictionary<string, object>();
			bodyObject.Add("since", since);
			return new Request<System.Collections.Generic.Dictionary<string, object>>("GET", uri, bodyObject, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendGetFilteredNotificationsRequest(IContext ctx, string userId, string targetId, long since)
		{
			var request = GetFilteredNotificationsRequest(userId, targetId, since);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> DeleteNotificationsRequest(string userId, string targetId, System.Collections.Generic.ICollection<string> notificationIds)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/notification/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(targetId), "/", Uri.EscapeDataString(MiniJSON.Json.Serialize(notificationIds)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("DELETE", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendDeleteNotificationsRequest(IContext ctx, string userId, string targetId, System.Collections.Generic.ICollection<string> notificationIds)
		{
			var request = DeleteNotificationsRequest(userId, targetId, notificationIds);
			request.Send(ctx);
			return request.P;
		}
		static public Request<System.Collections.Generic.Dictionary<string, object>> IgnoreNotificationsRequest(string userId, string targetId, System.Collections.Generic.ICollection<string> notificationIds)
		{
			string uri;
			uri = string.Join(string.Empty, new string[] { "/r/notification/", Uri.EscapeDataString(userId), "/", Uri.EscapeDataString(targetId), "/ignore/", Uri.EscapeDataString(MiniJSON.Json.Serialize(notificationIds)) });
			return new Request<System.Collections.Generic.Dictionary<string, object>>("PUT", uri, null, Request.DoNotParse);
		}
		static public Taldavex.Promise.IPromise<Response<System.Collections.Generic.Dictionary<string, object>>> SendIgnoreNotificationsRequest(IContext ctx, string userId, string targetId, System.Collections.Generic.ICollection<string> notificationIds)
		{
			var request = IgnoreNotificationsRequest(userId, targetId, notificationIds);
			request.Send(ctx);
			return request.P;
		}
		public class NotificationResponse
		{
			public string Id { get; set; }
			public string Type1 { get; set; }
			public string Type2 { get; set; }
			public string Sender { get; set; }
			public DateTime SentDate { get; set; }
			public string Content { get; set; }
			static public NotificationResponse ParseJson(System.Collections.Generic.Dictionary<string, object> json)
			{
				return new NotificationResponse {
					Id = (string)json["Id"],
					Type1 = (string)json["Type1"],
					Type2 = (string)json["Type2"],
					Sender = (string)json["Sender"],
					SentDate = DateTime.Parse((string)json["SentDate"], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal),
					Content = (string)json["Content"]
				};
			}
		}
	}
}
