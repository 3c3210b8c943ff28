/*
 * Holds the player's progress in a RocksXML object and stores it as XML, DES-encrypted, in
 * progress.7r under dataPath or, on Android, persistentDataPath. Awake creates the serializer and
 * an empty progress object. Load then replaces that object with the file's content or, when no
 * file exists, with defaults from ReloadData. ReloadData fills ten People and seven Rocks entries
 * through NewPeople and NewRock, then saves and reloads, so in-memory progress comes back from the
 * file. Save and Load build the same key, IV and path.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The root element name must match the saved file; if it changes, XmlSerializer rejects existing
/// saves.
/// </summary>
[XmlRoot("SevenRocks")]
public class RocksXML
{
	[XmlElement]
	public int coins;
	[XmlElement]
	public string newCoinTime;
	[XmlElement]
	public bool ach1complete;
	[XmlElement]
	public bool ach2complete;
	[XmlElement]
	public bool ach3complete;
	[XmlElement]
	public bool ach4complete;
	[XmlElement]
	public bool ach5complete;
	[XmlElement]
	public bool ach1sent;
	[XmlElement]
	public bool ach2sent;
	[XmlElement]
	public bool ach3sent;
	[XmlElement]
	public bool ach4sent;
	[XmlElement]
	public bool ach5sent;
	[XmlElement]
	public int cracks;
	/// <summary>
	/// Array lengths come from the file, so code indexing by ID relies on the saved arrays keeping
	/// ten people and seven rocks.
	/// </summary>
	[XmlArray]
	public People[] people;
	[XmlArray]
	public Rocks[] rocks;
}

/// <summary>
/// One entry per character slot; XmlSerializer writes each public field as an element and needs the
/// implicit parameterless constructor.
/// </summary>
public class People
{
	public bool unlocked;
	public int unlockCost;
	public float health;
	public float maxhealth;
	public string hitTime;
	public bool LHandBone;
	public bool RHandBone;
	public bool LFootBone;
	public bool RFootBone;
	public int healthRating;
	public int handsRating;
	public int bonesRating;
}

/// <summary>
/// One entry per rock; recordHeight and recordTime start at 0 and are raised by the UI when a run
/// ends.
/// </summary>
public class Rocks
{
	public bool unlocked;
	public int unlockCost;
	public float rockHeight;
	public bool newrecord;
	public float recordHeight;
	public float recordTime;
}

public class XML : MonoBehaviour
{
	public RocksXML rocksxml;	
	[HideInInspector]
	public bool isLoaded;

	XmlSerializer xml;

	/// <summary>
	/// rocksxml is non-null after this but has null arrays until Load or ReloadData fills them.
	/// </summary>
	void Awake()
	{
		xml=new XmlSerializer(typeof(RocksXML));
		rocksxml=new RocksXML();
	}

	public void Save()
	{
		string fileName="progress.7r";
		// The concatenated string is 8 ASCII bytes, the length DES needs for both Key and IV; any
		// other length makes those assignments throw.
		string key="ChngMe";
		string endKey="00";
		key+=endKey;
		// The provider keeps its default mode and padding, CBC with PKCS7, and Load relies on the
		// same settings.
		DESCryptoServiceProvider des=new DESCryptoServiceProvider();
		des.Key=Encoding.ASCII.GetBytes(key);
		des.IV=Encoding.ASCII.GetBytes(key);
		ICryptoTransform ict=des.CreateEncryptor();
		if(Application.platform!=RuntimePlatform.Android)
		{
			// FileMode.Create truncates an existing file, and the inner using disposes the
			// CryptoStream first, flushing the final padded block before the file closes.
			using(FileStream file=new FileStream(Application.dataPath+"/"+fileName,FileMode.Create,FileAccess.Write))
			{
				using(CryptoStream stream=new CryptoStream(file,ict,CryptoStreamMode.Write))
				{
					xml.Serialize(stream,rocksxml);
				}
			}
		}
		else
		{
			using(FileStream file=new FileStream(Application.persistentDataPath+"/"+fileName,FileMode.Create,FileAccess.Write))
			{
				using(CryptoStream stream=new CryptoStream(file,ict,CryptoStreamMode.Write))
				{
					xml.Serialize(stream,rocksxml);
				}
			}
		}
	}

	public void Load()
	{
		isLoaded=true;
		string fileName="progress.7r";
		string key="ChngMe";
		string endKey="00";
		key+=endKey;
		DESCryptoServiceProvider des=new DESCryptoServiceProvider();
		des.Key=Encoding.ASCII.GetBytes(key);
		des.IV=Encoding.ASCII.GetBytes(key);
		ICryptoTransform ict=des.CreateDecryptor();
		// A missing file leads to ReloadData, which saves and calls Load again; that inner Load
		// finds the file, so the recursion goes only one level.
		if(Application.platform!=RuntimePlatform.Android)
		{
			if(File.Exists(Application.dataPath+"/"+fileName))
			{
				using(FileStream file=new FileStream(Application.dataPath+"/"+fileName,FileMode.Open,FileAccess.Read))
				{
					using(CryptoStream stream=new CryptoStream(file,ict,CryptoStreamMode.Read))
					{
						// Deserialize throws on a corrupt file or one encrypted with a different
						// key; "as" gives null only if the result is not a RocksXML.
						rocksxml=xml.Deserialize(stream) as RocksXML;
					}
				}
			}
			else
			{
				ReloadData();
			}
		}
		else
		{
			if(File.Exists(Application.persistentDataPath+"/"+fileName))
			{
				using(FileStream file=new FileStream(Application.persistentDataPath+"/"+fileName,FileMode.Open,FileAccess.Read))
				{
					using(CryptoStream stream=new CryptoStream(file,ict,CryptoStreamMode.Read))
					{
						rocksxml=xml.Deserialize(stream) as RocksXML;
					}
				}
			}
			else
			{
				ReloadData();
			}
		}
	}

	public void ReloadData()
	{
		rocksxml=new RocksXML();
		rocksxml.coins=100;
		// Starts five hours after the defaults are created, in local time.
		rocksxml.newCoinTime=System.DateTime.Now.AddHours(5).ToString();
		rocksxml.ach1complete=false;
		rocksxml.ach1sent=false;
		rocksxml.ach2complete=false;
		rocksxml.ach2sent=false;
		rocksxml.ach3complete=false;
		rocksxml.ach3sent=false;
		rocksxml.ach4complete=false;
		rocksxml.ach4sent=false;
		rocksxml.ach5complete=false;
		rocksxml.ach5sent=false;
		rocksxml.cracks=0;
		// Ten slots filled by IDs 0–9; only ID 0 starts unlocked and free, and health equals
		// maxhealth for every slot.
		rocksxml.people=new People[10];
		//              	ID			Сост.	Цена	Здоровье/Макс	Удар			Л.рука		П.рука		Л.нога		П.нога						Ран.здор	Ран.руки	Ран.кости
		NewPeople(0,		true,	0,		 150,150,		string.Empty,	false,		false,		false,		false,							2,			2,			2);
		NewPeople(1,		false,	100,	 150,150,		string.Empty,	false,		false,		false,		false,							3,			1,			2);
		NewPeople(2,		false,	150,	 200,200,		string.Empty,	false,		false,		false,		false,							3,			2,			1);
		NewPeople(3,		false,	150,	 200,200,		string.Empty,	false,		false,		false,		false,							1,			2,			3);
		NewPeople(4,		false,	200,	 250,250,		string.Empty,	false,		false,		false,		false,							4,			1,			1);
		NewPeople(5,		false,	200,	 250,250,		string.Empty,	false,		false,		false,		false,							3,			0,			3);
		NewPeople(6,		false,	250,	 200,200,		string.Empty,	false,		false,		false,		false,							3,			3,			0);
		NewPeople(7,		false,	250,	 200,200,		string.Empty,	false,		false,		false,		false,							0,			3,			3);
		NewPeople(8,		false,	300,	 100,100,		string.Empty,	false,		false,		false,		false,							1,			1,			4);
		NewPeople(9,		false,	300,	 100,100,		string.Empty,	false,		false,		false,		false,							2,			1,			3);
		// Seven rocks: only rock 0 is unlocked and free, and heights rise from 26.2 to 77.7 as
		// costs rise from 100 to 400.
		rocksxml.rocks=new Rocks[7];
		//              	ID			Сост.	Цена	Выс.			Рек.выс.	Рек.время
		NewRock(0,			true,	0,		26.2f,		false,		0,			0);
		NewRock(1,			false,	100,	36.8f,		false,		0,			0);
		NewRock(2,			false,	150,	42.7f,		false,		0,			0);
		NewRock(3,			false,	200,	49.6f,		false,		0,			0);
		NewRock(4,			false,	250,	56.8f,		false,		0,			0);
		NewRock(5,			false,	300,	65.3f,		false,		0,			0);
		NewRock(6,			false,	400,	77.7f,		false,		0,			0);
		// Round-trips the defaults through disk, so rocksxml afterwards is the deserialized copy,
		// not the object built above.
		Save();
		Load();
	}

	/// <summary>
	/// Overwrites the slot at peopleID with a fresh People; rocksxml.people must already have a
	/// length greater than peopleID, or this throws.
	/// </summary>
	public void NewPeople(int peopleID, bool unlocked, int unlockCost, 
							float health, float maxhealth, string hitTime,
							bool LHandBone, bool RHandBone, bool LFootBone, bool RFootBone,
							int healthRating, int handsRating, int bonesRating)
	{
		rocksxml.people[peopleID]=new People();
		rocksxml.people[peopleID].unlocked=unlocked;
		rocksxml.people[peopleID].unlockCost=unlockCost;
		rocksxml.people[peopleID].health=health;
		rocksxml.people[peopleID].maxhealth=maxhealth;
		rocksxml.people[peopleID].hitTime=hitTime;
		rocksxml.people[peopleID].LHandBone=LHandBone;
		rocksxml.people[peopleID].RHandBone=RHandBone;
		rocksxml.people[peopleID].LFootBone=LFootBone;
		rocksxml.people[peopleID].RFootBone=RFootBone;
		rocksxml.people[peopleID].healthRating=healthRating;
		rocksxml.people[peopleID].handsRating=handsRating;
		rocksxml.people[peopleID].bonesRating=bonesRating;
	}

	/// <summary>
	/// Overwrites the slot at rockID with a fresh Rocks; rocksxml.rocks must already have a length
	/// greater than rockID, or this throws.
	/// </summary>
	public void NewRock(int rockID, bool unlocked, int unlockCost,
						float rockHeight, bool newrecord, float recordHeight, float recordTime)
	{
		rocksxml.rocks[rockID]=new Rocks();
		rocksxml.rocks[rockID].unlocked=unlocked;
		rocksxml.rocks[rockID].unlockCost=unlockCost;
		rocksxml.rocks[rockID].rockHeight=rockHeight;
		rocksxml.rocks[rockID].newrecord=newrecord;
		rocksxml.rocks[rockID].recordHeight=recordHeight;
		rocksxml.rocks[rockID].recordTime=recordTime;
	}
}
