/*
 * Parses the member record in Json when Start runs and copies its values into public string
 * fields. Reward counts, prize-star counts and entries become "0" when the JSON does not hold a
 * string there. The profile becomes "{}" when it is empty or not a string. The first recent weekly
 * prize, if there is one, fills id, notified, type, prize and image. GameID comes from
 * Ralvirel.Game instead of the JSON.
 */
using System;using UnityEngine;
public class JustAnotherNewScript : MonoBehaviour
{
	/// <summary>
	/// This must hold the member JSON text before Start runs, because it is parsed only once there.
	/// </summary>
	public string Json;

	public string mid;

	public string MembersName;

	public string Username;

	public string gender;

	public string MemberPoints;

	public string ReferrersName;

	public string GameID;

	public string Avatar;

	public string FullAvatar;

	public string MembersProfile;

	public string SponsorRewards;

	public string PrizeStarsLevel1;

	public string PrizeStarsLevel2;

	public string PrizeStarsLevel3;

	public string PrizeStarsLevel4;

	public string PrizeEntries;

	public string id;

	public string notified;

	public string type;

	public string prize;

	public string image;

	private void Start()
	{
		global::LitJson.JsonData jsonData = global::LitJson.JsonMapper.ToObject(this.Json);
		// Unlike the prize and reward fields below, these values are cast with no type check, so
		// the JSON must hold strings under these keys.
		this.FullAvatar = (string)jsonData["Avatar800x1200"];
		this.Avatar = (string)jsonData["Avatar120x120"];
		this.gender = (string)jsonData["gender"];
		this.MemberPoints = (string)jsonData["MemberPoints"];
		this.MembersName = (string)jsonData["MembersName"];
		this.mid = (string)jsonData["mid"];
		this.ReferrersName = (string)jsonData["ReferrersName"];
		this.Username = (string)jsonData["Username"];
		// If the key is missing, SponsorRewards keeps its current value. If it is present but
		// empty or not a string, the value becomes "0".
		if (global::Ralvirel.Game.JsonDataContainsKey(jsonData, "SponsorRewards"))
		{
			global::LitJson.JsonData value = jsonData["SponsorRewards"];
			if (value.GetJsonType().Equals(global::LitJson.JsonType.String) && !string.IsNullOrEmpty((string)value))
			{
				this.SponsorRewards = (string)jsonData["SponsorRewards"];
			}
			else
			{
				this.SponsorRewards = "0";
			}
		}
		// There is no key check here, and an empty string is kept as it is. A number or null, for
		// example, becomes "0".
		if (jsonData["PrizeStarsLevel1"].GetJsonType().Equals(global::LitJson.JsonType.String))
		{
			this.PrizeStarsLevel1 = (string)jsonData["PrizeStarsLevel1"];
		}
		else
		{
			this.PrizeStarsLevel1 = "0";
		}
		if (jsonData["PrizeStarsLevel2"].GetJsonType().Equals(global::LitJson.JsonType.String))
		{
			this.PrizeStarsLevel2 = (string)jsonData["PrizeStarsLevel2"];
		}
		else
		{
			this.PrizeStarsLevel2 = "0";
		}
		if (jsonData["PrizeStarsLevel3"].GetJsonType().Equals(global::LitJson.JsonType.String))
		{
			this.PrizeStarsLevel3 = (string)jsonData["PrizeStarsLevel3"];
		}
		else
		{
			this.PrizeStarsLevel3 = "0";
		}
		if (jsonData["PrizeStarsLevel4"].GetJsonType().Equals(global::LitJson.JsonType.String))
		{
			this.PrizeStarsLevel4 = (string)jsonData["PrizeStarsLevel4"];
		}
		else
		{
			this.PrizeStarsLevel4 = "0";
		}
		if (jsonData["PrizeEntries"].GetJsonType().Equals(global::LitJson.JsonType.String))
		{
			this.PrizeEntries = (string)jsonData["PrizeEntries"];
		}
		else
		{
			this.PrizeEntries = "0";
		}
		this.GameID = global::Ralvirel.Game.GameID;
		// The prize list is turned back into JSON text so it can be mapped to the typed array.
		// Only the first entry is kept; an empty array leaves the prize fields unset.
		global::Ralvirel.RecentWeeklyPrize[] prizes = global::LitJson.JsonMapper.ToObject<global::Ralvirel.RecentWeeklyPrize[]>(jsonData["RecentWeeklyPrizes"].ToJson());
		if (prizes.Length > 0)
		{
			this.id = prizes[0].id;
			this.notified = prizes[0].notified;
			this.type = prizes[0].type;
			this.prize = prizes[0].prize;
			this.image = prizes[0].image;
		}
		global::LitJson.JsonData profileData = jsonData["MembersProfile"];
		// An empty or non-string profile becomes "{}", which is empty JSON object text.
		if (profileData.GetJsonType().Equals(global::LitJson.JsonType.String) && !string.IsNullOrEmpty((string)profileData))
		{
			this.MembersProfile = (string)jsonData["MembersProfile"];
		}
		else
		{
			this.MembersProfile = "{}";
		}
	}

	public JustAnotherNewScript()
	{
	}
}
