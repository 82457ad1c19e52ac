/*
 * MembersProfile is the progress record that GameCtrl stores as JSON, both locally and through the
 * server save, while GameData is the account record built from a server result and holds that
 * profile.
 */
using System;
using LitJson;

[Serializable]
public class MembersProfile {
	public bool receivedRegistrationBonus;
    public bool sawV2Msg;
	
	public int unlockedLevels;
    public int gems;
    public float[] levelTimes;
	public int[] bonusLevelScores;
}

[Serializable]
public class GameData {
	public int mid; 
	public string MembersName; 		
    public String Username; 
    public Ralvirel.Gender gender; 
    public int MemberPoints; 
    public string UserAvatarMid;
	public string ReferrerAvatarMid;
    public string ReferrersName;
	public int EnergyPoints;
	public int PointsToGame;
	public int PointsEarned;
	public int TopScore;
	public string GameID;
	public string Avatar;
	public string FullAvatar;
	public string Base;
	public string Level1;
	public string[] Level2;
	public MembersProfile MembersProfile;
	public string IsFree;
	public int SponsorRewards;
    public GameData() { }

    /// <summary>
    /// Numeric and enum fields are parsed from strings, so a malformed value makes int.Parse or
    /// Enum.Parse throw; fields not set here keep their defaults.
    /// </summary>
    public GameData(Ralvirel.GameInformationResult src) {
		mid = int.Parse(src.mid);
		MembersName = src.MembersName; 		
		Username = src.Username; 
		gender = (Ralvirel.Gender)Enum.Parse(typeof(Ralvirel.Gender), src.gender);
		MemberPoints = int.Parse(src.MemberPoints); 
		ReferrersName = src.ReferrersName;
		GameID = Ralvirel.Game.GameID;
		Avatar = src.Avatar;
		FullAvatar = src.FullAvatar;
        MembersProfile = JsonMapper.ToObject<MembersProfile>(src.MembersProfile);
		SponsorRewards = int.Parse(src.SponsorRewards);
	}
}
