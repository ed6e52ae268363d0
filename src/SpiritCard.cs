/*
 * Fills a ghost ID card. RefreshText writes a random name, occupation and cause of death, and sets
 * a goodness bar length and photo according to the ghost type. ClearText resets the card to blank
 * fields, an empty bar and the neutral photo. The word lists come from comma-separated strings
 * that Awake splits once.
 */
using UnityEngine;

public class SpiritCard : MonoBehaviour {

	public static SpiritCard Init;
	public TextMesh TextField;
	public SpriteRenderer IDPhoto;
	public Transform GoodnessMask;

	string[] Names, Jobs, Deaths;

	void Awake()
	{
		Init = this;
		Names = GameControl.PatreonNames.Split(',');
		Jobs = JobsRaw.Split(',');
		Deaths = DeathsRaw.Split(',');
		ClearText();
		IDPhoto.sprite = null;
	}

	public void RefreshText(Ghost.GhostType _ghostType)
	{
		string displayText = "";

		displayText += "Goodness:\n\n";

		displayText += "Name:\n" + RandomString(Names) + "\n\n";
		displayText += "Occupation:\n" + RandomString(Jobs) + "\n\n";
		displayText += "Cause of Death:\n"; // No space because crack can appear.
		displayText += RandomString(Deaths);

		TextField.text = displayText;

		// Random.Range with ints excludes its maximum, so goodness is 6 to 8 for Good, 1 to 3 for
		// Bad and 3 to 6 for Neutral; any other type leaves the bar and the photo unchanged.
		switch (_ghostType)
		{
			case Ghost.GhostType.Good:
				SetMask(Random.Range(6,9));
				IDPhoto.sprite = GridSprites.Init.GoodGhost;
				break;
			case Ghost.GhostType.Bad:
				SetMask(Random.Range(1,4));
				IDPhoto.sprite = GridSprites.Init.BadGhost;
				break;
			case Ghost.GhostType.Neutral:
				SetMask(Random.Range(3,7));
				IDPhoto.sprite = GridSprites.Init.NeutralGhostBlue;
				break;
		}
	}

	public void ClearText()
	{
		string displayText = "";

		displayText += "Goodness:\n\n";
		displayText += "Name:\n\n";
		// Blank lines take the place of the value lines RefreshText writes, so the labels keep
		// their positions.
		displayText += "\n"; // Name
		displayText += "Occupation:\n\n";
		displayText += "\n"; // Occupation
		displayText += "Cause of Death:\n"; // No line, crack can appear.

		TextField.text = displayText;
		SetMask(0);
		IDPhoto.sprite = GridSprites.Init.NeutralGhost;
	}

	void SetMask(int _amount)
	{
		// Maps goodness 0 to 8 onto bar width: 0 gives shrink 1, x scale 1.5 and x position 2.2,
		// while 8 gives width 0 at 2.95. Position minus half the width times... in each case
		// centre plus half the width stays at 2.95.
		float shrinkFactor = (8 - _amount) / 8f;
		GoodnessMask.localScale = new Vector3(shrinkFactor * 1.5f, 0.25f, 1);
		GoodnessMask.localPosition = new Vector3(2.95f - (shrinkFactor * 0.75f), -1, -1f);
	}
	

	string	RandomString(string[] _strings)
	{
		// The exclusive upper bound makes every index reachable, and Split always yields at least
		// one entry.
		return _strings[Random.Range(0, _strings.Length)];
	}

	/// <summary>
	/// Repeated entries such as Scientist and Bus Driver are twice as likely to be drawn.
	/// </summary>
	string	JobsRaw = "Scientist,Bus Driver,Astronaut,Accountant,Programmer,Artist,Exotic Dancer,Food Critic,TV Personality,Sandwich Artist,Middle Manager,CEO,Philanthropist,Doctor,Scientist,Entertainer,Street Magician,Extreme Gamer,YouTuber,Spelunker,Foodie,Burrito Construction,Vet Tech,Animal Lover,Factory Worker,Plumber,Bus Driver,Metalsmith,DJ,Yoga Teacher,Competitive Walker,Architect,Domino Setter,Farmer,Fireman,Cashier,Door to Door Sales,Hand Model,Used Car Sales,Inspirational Vlogger,Lawyer,Clerk,Coffin Maker,Librarian,Background Dancer,Daredevil,Bean Counter,Yes Man,Snake Milker,Ghost Hunter,Bank Robber,Teddy Bear Surgeon,Space Travel Agent,Cheese Tester,Hacker,Professional Liar,Cat Enthusiast,Water Slide Tester,Pet Food Tester,Professional Snuggler,Internet Troll,Cord Detangler,Button Pusher,Keyboard Cleaner,<CLASSIFIED>";
	string	DeathsRaw = "Cheese Explosion,Boredom,Ennui,Too Much Beard,Friction,Bus,Robots,Computer Virus,Rogue AI,Didn't Eat Veggies,Booby Trap,Bank Heist,Lightning,Volcano,Crushed By Cow,Fight Club,Monkies,Shaving,Trampoline Mishap,Hot Air Balloon,Doctors Hate Him,BEES!,Went Too Fast,Cooking Mishap,Learned Too Much,Sick Vape Tricks,Divine Intervention,<CLASSIFIED>,Lava Lamp Goo,Extreme Gaming,Forgot To Pee,Science!,Saving Puppies,Juggling Chainsaws,Cabin Fever,Ghosts?,Atomic Wedgie,Didn't See It Coming,Impoliteness,Procrastination,Avalanche,'Hold My Beer',Gamma Rays,Lightsaber,Haunted VR Game,Disco,Reality TV,Teleconferencing,Pineapple Pizza,Entropy,Cat Pile,Bath Bomb Shrapnel,Meetings,Causality,Turned It To 11,Time Loop,Railgun Mishap,Bug Collecting,Funk,Rocked Too Hard,Extreme Gaming,Vibration,Mortuary Mishap,Too Many Books,Hugs";
}
