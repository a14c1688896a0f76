/*
 * Race data for zone races: a rank plus a set of opponents, XML-serialized with rank as an
 * attribute and each opponent as an "opponent" element. Difficulty is the opponents' average
 * rating, and each race draws one opponent through GetRandom.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class ZoneRaceData : RaceData
{
    public int targetTimeModMinus;

    public int targetTimeModPlus;

    [XmlAttribute("rank")]
    public Rank rank;

    [XmlArrayItem("opponent")]
    public Opponent[] opponents = new Opponent[]
    {
        new Opponent()
    };

    public ZoneRaceData()
    {
    }

    public ZoneRaceData(Rank rank)
    {
        this.rank = rank;
    }

    public ZoneRaceData(Rank rank, Opponent[] opponents)
    {
        this.rank = rank;
        this.opponents = opponents;
    }

    public override int DifficultyRating
    {
        get
        {
            int total = 0;
            foreach (Opponent opponent in opponents)
            {
                total += opponent.rating;
            }

            // Integer division truncates, so ratings 3 and 4 give 3.
            return total / opponents.Length;
        }
    }

    public override Opponent GetOpponent()
    {
        return opponents.GetRandom();
    }

    public override RaceVariant Variant
    {
        get
        {
            return RaceVariant.Zone;
        }
    }

    public override string ToString()
    {
        return string.Concat(base.ToString(), string
            .Format(" | [ZoneRaceData: rank={0}, DifficultyRating={1}]", rank, DifficultyRating));
    }

    public enum Rank
    {
        Rookie,
        /// <summary>
        /// Novice is an alias for Rookie (both 0), so Amateur is 1 and Pro is 2.
        /// </summary>
        Novice = Rookie,
        Amateur,
        Pro
    }
}
