/*
 * Stores one stage number for each of seven upgrade types, serialized as XML attributes, and reads
 * or writes them by UpgradeType through the indexer. GetVal and SetVal map each enum value to its
 * field and throw ArgumentOutOfRangeException for any other value. GetTotal sums the stages, and
 * the two string methods format them for display or as a compact digit string.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public struct UpgradeVals
{
	public UpgradeVals(int engine, int turbo, int intake, int nitro, int body, int tires, int gearbox)
	{
		this.engine = engine;
		this.turbo = turbo;
		this.intake = intake;
		this.nitro = nitro;
		this.body = body;
		this.tires = tires;
		this.gearbox = gearbox;
	}

	/// <summary>
	/// Expects at least seven entries in the order engine, turbo, intake, nitro, body, tires,
	/// gearbox; a shorter array throws IndexOutOfRangeException.
	/// </summary>
	public UpgradeVals(int[] vals)
	{
		engine = vals[0];
		turbo = vals[1];
		intake = vals[2];
		nitro = vals[3];
		body = vals[4];
		tires = vals[5];
		gearbox = vals[6];
	}
	
	/// <summary>
	/// Range(0, 5) only limits editing in the inspector; the constructors and the indexer store any
	/// value.
	/// </summary>
	[Range(0, 5)]
	[XmlAttribute("engine")]
	public int engine;
	[Range(0, 5)]
	[XmlAttribute("turbo")]
	public int turbo;
	[Range(0, 5)]
	[XmlAttribute("intake")]
	public int intake;
	[Range(0, 5)]
	[XmlAttribute("nitro")]
	public int nitro;
	[Range(0, 5)]
	[XmlAttribute("body")]
	public int body;
	[Range(0, 5)]
	[XmlAttribute("tires")]
	public int tires;
	[Range(0, 5)]
	[XmlAttribute("gearbox")]
	public int gearbox;

	/// <summary>
	/// Because this is a struct, setting through the indexer on a copy, such as a value returned by
	/// a property, leaves the original unchanged.
	/// </summary>
	public int this[UpgradeType upgradeType]
	{
		get { return GetVal(upgradeType); }
		set { SetVal(upgradeType, value); }
	}

	/// <summary>
	/// Every type at stage 5, so GetTotal gives 35.
	/// </summary>
	public static UpgradeVals GetMax()
	{
		return new UpgradeVals(5, 5, 5, 5, 5, 5, 5);
	}


	
	public int GetTotal()
	{
		return engine + turbo + intake + nitro + body + tires + gearbox;
	}


	
	private int GetVal(UpgradeType upgradeType)
	{
		switch (upgradeType)
		{
			case UpgradeType.Engine:
				return engine;
			case UpgradeType.Turbo:
				return turbo;
			case UpgradeType.Intake:
				return intake;
			case UpgradeType.Nitro:
				return nitro;
			case UpgradeType.Body:
				return body;
			case UpgradeType.Tires:
				return tires;
			case UpgradeType.Gearbox:
				return gearbox;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void SetVal(UpgradeType upgradeType, int val)
	{
		switch (upgradeType)
		{
			case UpgradeType.Engine:
				engine = val;
				break;
			case UpgradeType.Turbo:
				turbo = val;
				break;
			case UpgradeType.Intake:
				intake = val;
				break;
			case UpgradeType.Nitro:
				nitro = val;
				break;
			case UpgradeType.Body:
				body = val;
				break;
			case UpgradeType.Tires:
				tires = val;
				break;
			case UpgradeType.Gearbox:
				gearbox = val;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}


	
	public override string ToString()
	{
		return string.Format("[UpgradeVals: engine={0}, turbo={1}, intake={2}, nitro={3}, body={4}, tires={5}, gearbox={6}]",
			engine, turbo, intake, nitro, body, tires, gearbox);
	}

	/// <summary>
	/// Digits are joined with no separator: engine 3 with the rest 0 gives "3000000", and a value
	/// above 9 would make the string ambiguous.
	/// </summary>
	public string ToShortString()
	{
		return string.Format("{0}{1}{2}{3}{4}{5}{6}", engine, turbo, intake, nitro, body, tires, gearbox);
	}
}
