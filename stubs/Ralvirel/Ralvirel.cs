// Stand-in for the outside member service and its client: requests answer from members.json in the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Ralvirel
{
	public class Member
	{
		public int id;
		public string username = "";
		public string password = "";
		public string device = "";
		public int referrer;
		public string name = "";
		public string gender = "Female";
		public int points;
		public string avatar = "";
		public string fullAvatar = "";
		public string profile = "{}";
		public int rewards;
		public int[] prizeStars = new int[4];
	}

	public class Session
	{
		public string sid;
		public int mid;
	}

	public class Purchase
	{
		public string hid;
		public int mid;
		public string product;
		public string price;
	}

	public class Store
	{
		public List<Member> members = new List<Member>();
		public List<Session> sessions = new List<Session>();
		public List<Purchase> purchases = new List<Purchase>();

		public Member ById(int id)
		{
			return members.Find(m => m.id == id);
		}

		// A referral code names a member by username (any case) or by id.
		public Member ByCode(string code)
		{
			if (string.IsNullOrEmpty(code))
				return null;
			return members.Find(m => (m.username != "" && string.Equals(m.username, code, StringComparison.OrdinalIgnoreCase)) || m.id.ToString() == code);
		}

		public Member BySession(string sid)
		{
			Session s = sessions.Find(x => x.sid == sid);
			return s == null ? null : ById(s.mid);
		}

		public Member Add()
		{
			Member m = new Member();
			m.id = members.Count + 1;
			members.Add(m);
			return m;
		}

		public string Open(Member m)
		{
			Session s = new Session();
			s.sid = Guid.NewGuid().ToString("N");
			s.mid = m.id;
			sessions.Add(s);
			return s.sid;
		}
	}

	public static class Service
	{
		// Set: every request answers with error set.
		public static bool Unreachable;
		public const string Unknown = "Invalid session, please log in again";

		public static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "members.json"); }
		}

		public static Store Load()
		{
			return File.Exists(FilePath) ? JsonMapper.ToObject<Store>(File.ReadAllText(FilePath)) : new Store();
		}

		public static void Save(Store store)
		{
			JsonWriter w = new JsonWriter();
			w.PrettyPrint = true;
			JsonMapper.ToJson(store, w);
			File.WriteAllText(FilePath, w.ToString());
		}
	}

	public static class Game
	{
		public const string GameID = "7";

		public static bool JsonDataContainsKey(JsonData data, string key)
		{
			return data != null && data.IsObject && data.ContainsKey(key);
		}
	}

	public class RecentWeeklyPrize
	{
		public string id;
		public string notified;
		public string type;
		public string prize;
		public string image;
	}

	public class GameInformationResult
	{
		public string error;
		public string mid;
		public string MembersName;
		public string Username;
		public string gender;
		public string MemberPoints;
		public string ReferrersName;
		public string Avatar;
		public string FullAvatar;
		public string MembersProfile;
		public string SponsorRewards;
	}

	public class QuickRegisterResult
	{
		public string sid;
		public string mid;
	}

	public class AppStorePurchaseResult
	{
		public string error;
		public string hid;
	}

	// A request answers on a later frame, as a web answer would; answer runs against the stored file.
	public class Request : MonoBehaviour
	{
		public string error;

		protected void Send(Action<Store> answer, Action done)
		{
			error = null;
			StartCoroutine(Run(answer, done));
		}

		IEnumerator Run(Action<Store> answer, Action done)
		{
			yield return null;
			if (Service.Unreachable)
			{
				error = "Could not connect to the server";
			}
			else
			{
				Store store = Service.Load();
				answer(store);
				Service.Save(store);
			}
			if (done != null)
				done();
		}
	}

	public class Login : Request
	{
		public delegate void OnComplete(Login obj);

		public void Execute(OnComplete done)
		{
			Send(store => {
				GameCtrl game = GameCtrl.Instance;
				Member m = store.members.Find(x => x.username != "" && string.Equals(x.username, game.userName, StringComparison.OrdinalIgnoreCase) && x.password == game.password);
				if (m == null)
				{
					error = "Invalid username or password";
					return;
				}
				game.sessionID = store.Open(m);
				game.memberID = m.id;
			}, () => done(this));
		}
	}

	public class Register : Request
	{
		public delegate void OnComplete(Register obj);
		public string refID;
		public string username;
		public string password;

		public void Execute(OnComplete done)
		{
			Send(store => {
				if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
					error = "Please enter a username and a password";
				else if (store.members.Exists(x => string.Equals(x.username, username, StringComparison.OrdinalIgnoreCase)))
					error = "This username is already taken";
				else
				{
					Member r = store.ByCode(refID);
					Member m = store.Add();
					m.username = username;
					m.password = password;
					m.name = username;
					m.referrer = r == null ? 0 : r.id;
				}
			}, () => done(this));
		}
	}

	public class QuickRegister : Request
	{
		public delegate void OnComplete(QuickRegister obj);
		public string refID;
		public string deviceID;
		public QuickRegisterResult result;

		public void Execute(OnComplete done)
		{
			result = new QuickRegisterResult();
			Send(store => {
				Member m = store.members.Find(x => x.device != "" && x.device == deviceID);
				if (m == null)
				{
					m = store.Add();
					m.device = deviceID ?? "";
					m.name = "Guest " + m.id;
				}
				Member r = store.ByCode(refID);
				if (m.referrer == 0 && r != null && r != m)
					m.referrer = r.id;
				result.sid = store.Open(m);
				result.mid = m.id.ToString();
			}, () => done(this));
		}
	}

	public class GameInformation : Request
	{
		public delegate void OnComplete(GameInformation obj);
		public GameInformationResult result;

		public void Execute(OnComplete done)
		{
			result = new GameInformationResult();
			Send(store => {
				Member m = store.BySession(GameCtrl.Instance.sessionID);
				if (m == null)
				{
					result.error = Service.Unknown;
					return;
				}
				Member r = store.ById(m.referrer);
				result.mid = m.id.ToString();
				result.MembersName = m.name;
				result.Username = m.username;
				result.gender = m.gender == "Male" ? "Male" : "Female";
				result.MemberPoints = m.points.ToString();
				result.ReferrersName = r == null ? "" : r.name;
				result.Avatar = string.IsNullOrEmpty(m.avatar) ? "default" : m.avatar;
				result.FullAvatar = string.IsNullOrEmpty(m.fullAvatar) ? "default" : m.fullAvatar;
				result.MembersProfile = string.IsNullOrEmpty(m.profile) ? "{}" : m.profile;
				result.SponsorRewards = m.rewards.ToString();
				m.rewards = 0;
			}, () => done(this));
		}
	}

	public class SaveData : Request
	{
		public delegate void OnComplete(SaveData obj);
		public int SponsorRewards;
		public int PrizeStars;
		public int PrizeStarsLevel;

		public void Execute(OnComplete done)
		{
			Send(store => {
				Member m = store.BySession(GameCtrl.Instance.sessionID);
				if (m == null)
				{
					error = Service.Unknown;
					return;
				}
				m.profile = JsonMapper.ToJson(GameCtrl.Instance.data.MembersProfile);
				if (PrizeStarsLevel >= 1 && PrizeStarsLevel <= 4)
					m.prizeStars[PrizeStarsLevel - 1] += PrizeStars;
				PrizeStars = 0;
				Member r = store.ById(m.referrer);
				if (r != null)
					r.rewards += SponsorRewards;
				SponsorRewards = 0;
			}, () => done(this));
		}
	}

	public class AppStorePurchase : Request
	{
		public delegate void OnComplete(AppStorePurchase obj);
		public string product;
		public string price;
		public AppStorePurchaseResult result;

		public void Execute(OnComplete done)
		{
			result = new AppStorePurchaseResult();
			Send(store => {
				Member m = store.BySession(GameCtrl.Instance.sessionID);
				if (m == null)
				{
					result.error = Service.Unknown;
					return;
				}
				Purchase p = new Purchase();
				p.hid = "H" + (store.purchases.Count + 1);
				p.mid = m.id;
				p.product = product;
				p.price = price;
				store.purchases.Add(p);
				result.hid = p.hid;
			}, () => done(this));
		}
	}
}
