/*
 * Serialises a whole Game to and from the Codec base's stream: the date, the country, every club
 * with its cricketers, each league with its club references and fixtures, and then the user's
 * selections. HandleLoad must read fields in exactly the order HandleSave writes them, because
 * nothing in the stream tags a field. Clubs are written in full before the leagues, so league
 * entries, the user club and the user's cricketers can be stored as integers and resolved against
 * lists already loaded. Fixtures and deliveries keep club and cricketer ids as plain numbers
 * rather than references.
 */
using System.Collections.Generic;

public class GameCodec : Codec<Game>
{
	public override Game HandleLoad()
	{
        Game game = new Game();
        game.Year = ReadShort();
        game.Week = ReadShort();
        // The country is stored as its code string and turned back into a CountryCode with
        // GetByCode; clubs do the same.
        game.CountryCode = CountryCode.GetByCode(ReadString());
        int clubNum = ReadInteger();
        for (int i = 0; i < clubNum; ++i)
        {
            game.Clubs.Add(ReadClub());
        }
        // The stored value is the user club's Id, but it is read back as an index into Clubs, so a
        // round trip relies on each club's Id being equal to its position in the list.
        game.UserClub = game.Clubs[ReadInteger()];
        int leagueNum = ReadInteger();
        for (int j = 0; j < leagueNum; ++j)
        {
            League league = new League();
            league.Level = ReadInteger();
            game.Leagues.Add(league);
            int clubIdsNum = ReadInteger();
            for (int k = 0; k < clubIdsNum; ++k)
            {
                // Each league entry is a club Id written by HandleSave and used here as an index
                // into Clubs, so ids must match list positions. The club also gets a back
                // reference to its league here.
                Club club = game.Clubs[ReadInteger()];
                club.League = league;
                league.Clubs.Add(club);
            }
            int fixtureNum = ReadInteger();
            for (int l = 0; l < fixtureNum; ++l)
            {
                league.Fixtures.Add(ReadFixture());
            }
        }
        // HandleSave writes the user league's Level, which is used here as an index into Leagues,
        // so levels must match their list positions; for example, level 0 must be the first league
        // saved.
        game.UserLeague = game.Leagues[ReadInteger()];

        // The wicketkeeper, batters and bowlers are resolved by id through the user club's
        // GetCricketer, which is why they come after all clubs are loaded.
        game.Wicketkeeper = game.UserClub.GetCricketer(ReadInteger());
        game.Batters = ReadCricketerList(game.UserClub);
        game.Bowlers = ReadCricketerList(game.UserClub);

        return game;
	}

    public override void HandleSave(Game game)
    {
        WriteShort(game.Year);
        WriteShort(game.Week);
        WriteString(game.CountryCode.GetCode());
        WriteInteger(game.Clubs.Count);
        foreach (Club club in game.Clubs) {
            WriteClub(club);
        }
        WriteInteger(game.UserClub.Id);

        WriteInteger(game.Leagues.Count);
        foreach (League league in game.Leagues)
        {
            WriteInteger(league.Level);
            WriteInteger(league.Clubs.Count);
            foreach (Club club in league.Clubs)
            {
                WriteInteger(club.Id);
            }
            WriteInteger(league.Fixtures.Count);
            foreach (Fixture fixture in league.Fixtures)
            {
                WriteFixture(fixture);
            }
        }
        WriteInteger(game.UserLeague.Level);

        WriteInteger(game.Wicketkeeper.Id);
        WriteCricketerList(game.Batters);
        WriteCricketerList(game.Bowlers);

    }

    /// <summary>
    /// ReadFixture mirrors this field order. The delivery count is written as a short, so a fixture
    /// must hold at most 32767 deliveries to read back correctly.
    /// </summary>
    private void WriteFixture(Fixture fixture)
    {
        WriteString(fixture.MatchId);
        WriteInteger(fixture.HomeClubId);
        WriteScore(fixture.HomeScore);
        WriteInteger(fixture.AwayClubId);
        WriteScore(fixture.AwayScore);
        WriteByte(fixture.TeamWonToss);
        WriteBoolean(fixture.ChoseToBat);
        WriteShort(fixture.Year);
        WriteShort(fixture.Week);
        WriteShort((short)fixture.Deliveries.Count);
        for (int i = 0; i < fixture.Deliveries.Count; ++i)
        {
            WriteDelivery(fixture.Deliveries[i]);
        }
    
    }

    private Fixture ReadFixture()
    {
        Fixture fixture = new Fixture();
        fixture.MatchId = ReadString();
        fixture.HomeClubId = ReadInteger();
        fixture.HomeScore = ReadScore();
        fixture.AwayClubId = ReadInteger();
        fixture.AwayScore = ReadScore();
        fixture.TeamWonToss = ReadByte();
        fixture.ChoseToBat = ReadBoolean();
        fixture.Year = ReadShort();
        fixture.Week = ReadShort();
        int numDeliveries = ReadShort();
        fixture.Deliveries = new List<Delivery>();
        for (int i = 0; i < numDeliveries; ++i)
        {
            fixture.Deliveries.Add(ReadDelivery());
        }
        return fixture;
    }

    /// <summary>
    /// Reads bytes, shorts and integers in exactly the order WriteDelivery writes them. Result is
    /// stored as one byte, so its underlying values must lie between 0 and 255.
    /// </summary>
    private Delivery ReadDelivery()
    {
        Delivery delivery = new Delivery();

        delivery.Innings = ReadByte();
        delivery.Over = ReadShort();
        delivery.DeliveryNumber = ReadByte();
        delivery.BowlerSlot = ReadByte();
        delivery.BowlerSkillVariant = ReadByte();
        delivery.BowlerSkillValue = ReadByte();
        delivery.BatterSlot = ReadByte();
        delivery.BatterSkillVariant = ReadByte();
        delivery.BatterSkillValue = ReadByte();
        delivery.Result = (Result)ReadByte();
        delivery.Runs = ReadByte();
        delivery.BowlerId = ReadInteger();
        delivery.BatterId = ReadInteger();
        delivery.NonStrikerId = ReadInteger();
        delivery.Fielder1Id = ReadInteger();
        delivery.Fielder2Id = ReadInteger();
        delivery.Seconds = ReadShort();

        return delivery;
    }

    private void WriteDelivery(Delivery delivery)
    {
        WriteByte(delivery.Innings);
        WriteShort(delivery.Over);
        WriteByte(delivery.DeliveryNumber);
        WriteByte(delivery.BowlerSlot);
        WriteByte(delivery.BowlerSkillVariant);
        WriteByte(delivery.BowlerSkillValue);
        WriteByte(delivery.BatterSlot);
        WriteByte(delivery.BatterSkillVariant);
        WriteByte(delivery.BatterSkillValue);
        WriteByte((byte)delivery.Result);
        WriteByte(delivery.Runs);
        WriteInteger(delivery.BowlerId);
        WriteInteger(delivery.BatterId);
        WriteInteger(delivery.NonStrikerId);
        WriteInteger(delivery.Fielder1Id);
        WriteInteger(delivery.Fielder2Id);
        WriteShort(delivery.Seconds);
    }

    /// <summary>
    /// Reads the four skill arrays in a fixed order (bowler, batter, wicketkeeper, fielder) to
    /// match WriteCricketer, and assigns each array under its Skill key.
    /// </summary>
    private Cricketer ReadCricketer()
    {
        Cricketer cricketer = new Cricketer();
        cricketer.Id = ReadInteger();
        cricketer.ClubId = ReadInteger();
        cricketer.Name = ReadString();
        cricketer.ImageHash = ReadString();
        cricketer.FaceType = ReadInteger();
        cricketer.FaceParts = ReadIntegerArray();
        cricketer.Skills[Skill.BOWLER] = ReadSkills();
        cricketer.Skills[Skill.BATTER] = ReadSkills();
        cricketer.Skills[Skill.WICKETKEEPER] = ReadSkills();
        cricketer.Skills[Skill.FIELDER] = ReadSkills();
        return cricketer;
    }

    private void WriteCricketer(Cricketer cricketer)
    {
        WriteInteger(cricketer.Id);
        WriteInteger(cricketer.ClubId);
        WriteString(cricketer.Name);
        WriteString(cricketer.ImageHash);
        WriteInteger(cricketer.FaceType);
        WriteIntegerArray(cricketer.FaceParts);
        WriteSkills(cricketer.Skills[Skill.BOWLER]);
        WriteSkills(cricketer.Skills[Skill.BATTER]);
        WriteSkills(cricketer.Skills[Skill.WICKETKEEPER]);
        WriteSkills(cricketer.Skills[Skill.FIELDER]);
    }

    /// <summary>
    /// Each entry is a cricketer Id looked up in the given club, and a stored length of 0 reads
    /// back as an empty list.
    /// </summary>
    private List<Cricketer> ReadCricketerList(Club club)
    {
        List<Cricketer> cricketers = new List<Cricketer>();
        int len = ReadInteger();
        for (int i = 0; i < len; ++i)
        {
            cricketers.Add(club.GetCricketer(ReadInteger()));
        }
        return cricketers;
    }

    private void WriteCricketerList(List<Cricketer> list)
    {
        WriteInteger(list.Count);
        foreach (Cricketer cricketer in list)
        {
            WriteInteger(cricketer.Id);
        }
    }

    /// <summary>
    /// Reads a club's summary fields, colours and nested cricketers in the order WriteClub writes
    /// them; a count comes before the cricketer records.
    /// </summary>
    private Club ReadClub()
    {
        Club club = new Club();
        club.Id = ReadInteger();
        club.Name = ReadString();
        club.CityName = ReadString();
        club.CountryCode = CountryCode.GetByCode(ReadString());
        club.MatchesPlayed = ReadShort();
        club.Won = ReadShort();
        club.Points = ReadShort();
        club.ForScore = ReadScore();
        club.AgainstScore = ReadScore();
        club.JerseyColour = ReadInteger();
        club.ArmsColour = ReadInteger();
        club.CollarColour = ReadInteger();
        int cricketerCount = ReadInteger();
        for (int i = 0; i < cricketerCount; ++i)
        {
            club.Cricketers.Add(ReadCricketer());
        }
        return club;
    }

    private void WriteClub(Club club)
    {
        WriteInteger(club.Id);
        WriteString(club.Name);
        WriteString(club.CityName);
        WriteString(club.CountryCode.GetCode());

        WriteShort(club.MatchesPlayed);
        WriteShort(club.Won);
        WriteShort(club.Points);
        WriteScore(club.ForScore);
        WriteScore(club.AgainstScore);

        WriteInteger(club.JerseyColour);
        WriteInteger(club.ArmsColour);
        WriteInteger(club.CollarColour);

        WriteInteger(club.Cricketers.Count);
        foreach (Cricketer cricketer in club.Cricketers)
        {
            WriteCricketer(cricketer);
        }
    }

    /// <summary>
    /// A score is four shorts in the order Runs, Wickets, Overs, OversBalls, and WriteScore writes
    /// them the same way.
    /// </summary>
    private Score ReadScore()
    {
        Score score = new Score();
        score.Runs = ReadShort();
        score.Wickets = ReadShort();
        score.Overs = ReadShort();
        score.OversBalls = ReadShort();
        return score;
    }

    private void WriteScore(Score score)
    {
        WriteShort(score.Runs);
        WriteShort(score.Wickets);
        WriteShort(score.Overs);
        WriteShort(score.OversBalls);
    }

    /// <summary>
    /// Each skill array is a length prefix followed by two bytes per skill, value first and then
    /// variant; a length of 0 gives an empty array.
    /// </summary>
    private Skill[] ReadSkills()
    {
        int len = ReadInteger();
        Skill[] skills = new Skill[len];
        for (int i = 0; i < len; ++i)
        {
            Skill skill = new Skill();
            skill.Value = ReadByte();
            skill.Variant = ReadByte();
            skills[i] = skill;
        }
        return skills;
    }

    private void WriteSkills(Skill[] skills)
    {
        WriteInteger(skills.Length);
        foreach (Skill skill in skills)
        {
            // Value and Variant are cast to byte, so each must lie between 0 and 255 to survive a
            // save and load.
            WriteByte((byte)skill.Value);
            WriteByte((byte)skill.Variant);
        }
    }
}
