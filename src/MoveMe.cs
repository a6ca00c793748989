/*
 * Horizontal strip of friend score slots for one level, built by SetupFriendSlot. Without a valid
 * session it shows the login panel and a single slot with the player's high score. With one, it
 * lays out an invite-all slot, a ranked list from GetScoreRank and random invitable friends up to
 * nine slots, inserting a separator where ranks jump. Slot and separator x positions come from
 * eachFriendSlotRange, and the collider and slider limits are sized from the final slot count.
 * ClearFriendSlot destroys the previous build first, and ProcessInput hands input to the slider
 * and then to each slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MoveMe : Element
{
	public Transform FriendSlotPrefab;
    public Transform SeparatorPerfab;
    public Transform LoginPanel;
    public Transform HourGlass;
	/// <summary>
	/// Spacing added to the slot collider width to get the distance between slot positions.
	/// </summary>
	public float FriendSlotGap = 10;
	
	private TALLANOR.Slider slider;
	/// <summary>
	/// Slot pitch in local units, recomputed in SetupFriendSlot; createFriendSlot reads it, so it
	/// must be set before any slot is made.
	/// </summary>
	private float eachFriendSlotRange;
	private Vector2 startPoint;
	
	/// <summary>
	/// Objects created by this strip; ClearFriendSlot destroys them.
	/// </summary>
	private List<FriendSlot> friendSlotList = new List<FriendSlot>();
	private List<Transform> separatorList = new List<Transform>();

	public override void Initialize()
	{
		// Plays the slide-in sound each time the strip is initialized.
		AudioManager.inst.PlaySound((int)COMMON_SOUNDS.FriendSliderIn, 0.0f);
		base.Initialize();
	}

	public void InitializeWithSlowAnim()
	{
		// Without an Animator the slow intro is skipped silently.
		if(anim == null)
		{
			return;
		}
		
		anim.SetBool("Initialized_Slow" , true);
		anim.SetBool("Show" , true);
	}

    public void ShowHourGlass()
    {
        // The hourglass and the login panel are shown one at a time; each method turns one on, the
        // other off, and sets the Initialized flag on the visible one's animator.
        HourGlass.gameObject.SetActive(true);
        HourGlass.FindChild("Anim").GetComponent<Animator>().SetBool("Initialized", true);

        LoginPanel.gameObject.SetActive(false);
    }

    public void HideHourGlass()
    {
        HourGlass.gameObject.SetActive(false);

        LoginPanel.gameObject.SetActive(true);
        LoginPanel.FindChild("ConnectButton/Anim").GetComponent<Animator>().SetBool("Initialized", true);
    }
	
	public void SetupFriendSlot(int levelId)
	{
		ClearFriendSlot();

		// Pitch is the slot collider width plus FriendSlotGap; e.g. a collider 150 wide with the
		// default gap of 10 gives 160 between slot origins.
		eachFriendSlotRange = FriendSlotPrefab.GetComponent<BoxCollider2D>().size.x + FriendSlotGap;
		
		int levelHighScore = UserProgressHandler.GetInstance().Controller.GetLevelHighScore(levelId);

		slider = GetComponent<TALLANOR.Slider>();
		// Slots are parented under the Anim child so they follow that child's transform.
		Transform spwanTransform = transform.FindChild("Anim");

        HourGlass.gameObject.SetActive(false);

		if (! PPLSDK.IsLoggedInWithValidSession)
		{
            LoginPanel.gameObject.SetActive(true);
			// Only one slot is made in this branch, so scrolling is turned off.
			slider.enabled = false;

			FriendSlot slot = ((Transform)Instantiate(FriendSlotPrefab, Vector3.zero, Quaternion.identity)).GetComponent<FriendSlot>();
			slot.transform.parent = spwanTransform;
			slot.transform.localScale = Vector3.one;
			// x = 90 matches the base offset createFriendSlot uses for position 0.
			slot.transform.localPosition = new Vector3(90, 0, -5);
			slot.SetupUserScore(levelHighScore, 1);

			friendSlotList.Add(slot);
		}
		else
		{
            LoginPanel.gameObject.SetActive(false);

			List<ScoreRank> scoreRankList = GetScoreRank(FriendProgressHandler.GetInstance().Controller.GetFriendScore(levelId), levelHighScore);

			int totalSlot = 0;

            // Position 0 always holds the invite-all slot, so ranked entries start at position 1.
            FriendSlot slotInit = createFriendSlot(spwanTransform, totalSlot, false);
			slotInit.SetupFriendInviteAll();
			friendSlotList.Add(slotInit);
			totalSlot++;
            
			int currentPos = 1;
			bool wasSeparatorAdded = false;

			foreach(ScoreRank rank in scoreRankList)
			{
                // A gap means GetScoreRank skipped ranks, as it does when it shows the top four
                // and then three around the player: ranks 1 to 4 followed by 9 gives 9 - 4 = 5 >
                // 1.
                bool isGap = (rank.rank - currentPos) > 1;

                if(isGap)
                {
                    // Once set this stays true, so every later slot, invite slots included, is
                    // shifted right by 70 to leave room for the separator.
                    wasSeparatorAdded = true;
                }

				FriendSlot friendSlot = createFriendSlot(spwanTransform, totalSlot, wasSeparatorAdded , isGap);

                if(rank.isUser)
                {
                    friendSlot.SetupUserScore(rank.score, rank.rank);
                }
                else
                {
                    friendSlot.SetupFriendScore(rank.socialId, rank.score, rank.rank);
                }
                totalSlot++;

				friendSlotList.Add(friendSlot);

                currentPos = rank.rank;
			}

			// Remaining room up to nine slots is filled with randomly chosen invitable friends,
			// never more than the list holds and each at most once.
			if (totalSlot < 9)
			{
				int numberOfSlot = 9 - totalSlot;

				InvitableFriendList invitableFrinedList = PPLSDK.FriendStore.GetInvitableFriendList();

				if (invitableFrinedList != null && invitableFrinedList.Count > 0)
				{
					if (numberOfSlot > invitableFrinedList.Count)
					{
						numberOfSlot = invitableFrinedList.Count;
					}

					// Shuffled index list: taking First and then removing it walks the shuffle
					// without repeats, and the still-unused indices are passed on to the slot.
					List<int> intList = generateUniuqeRandomRage(invitableFrinedList.Count);

					for (int i = 0; i < numberOfSlot; i ++)
					{
						int index = intList.First();
						intList.Remove(index);

						var friend = invitableFrinedList.ElementAt(index);

						FriendSlot friendSlot = createFriendSlot(spwanTransform, totalSlot, wasSeparatorAdded);
						friendSlot.SetupFriendInvite(friend, intList);
						friendSlotList.Add(friendSlot);

						totalSlot++;
					}
				}
			}

			BoxCollider2D collider = GetComponent<BoxCollider2D>();
			
			if (wasSeparatorAdded)
			{
				// The collider spans all slots plus the 70-unit separator shift, and its center
				// sits at half the width so it starts at the strip origin and extends right.
				collider.size = new Vector2(totalSlot  * eachFriendSlotRange + 70, 200);
				collider.center = new Vector2(collider.size.x / 2, 0);
			}
			else
			{
				collider.size = new Vector2(totalSlot  * eachFriendSlotRange, 200);
				collider.center = new Vector2(collider.size.x / 2, 0);
			}

			// With more than three slots the lower bound lets the strip scroll until its end shows
			// within about 3.4 slot widths; e.g. 9 slots at pitch 160 with no separator: width
			// 1440, Bottom = Top + 544 - 1440 = Top - 896. Three or fewer slots fit, so Top and
			// Bottom are equal and nothing scrolls.
			if (totalSlot > 3)
			{
				slider.Bottom = slider.Top + 3.4f * eachFriendSlotRange - collider.size.x;
			}
			else
			{
				slider.Bottom = slider.Top;
			}
			
			slider.enabled = true;
		}
	}

	/// <summary>
	/// Returns a random permutation of 0 to length-1 by repeatedly drawing and removing from a
	/// pool; integer Random.Range excludes its max, so j is always a valid index. A length of 0
	/// gives an empty list.
	/// </summary>
	private List<int> generateUniuqeRandomRage(int length)
	{
		List<int> intList = new List<int>();

		for (int i=0 ; i < length; i++)
		{
			intList.Add(i);
		}

		var outputRange = new int[length];

		for (var i = 0; i < length; i++)
		{
			int j = UnityEngine.Random.Range(0, intList.Count);
			outputRange[i] = intList[j];
			intList.RemoveAt(j);
		}

		return outputRange.ToList();
	}

    /// <summary>
    /// Places a slot at x = 90 + position * pitch, plus 70 if a separator exists earlier or is
    /// created now. A separator in front sits at 90 + (position - 1) * pitch + 130; e.g. position 5
    /// at pitch 160 puts the separator at 860 and the slot at 960.
    /// </summary>
    private FriendSlot createFriendSlot(Transform parent, int position , bool wasSeparatorAdded , bool isToCeateSeparatorInFront = false)
    {
        if(isToCeateSeparatorInFront)
        {
            Transform st = (Transform)Instantiate(SeparatorPerfab, Vector3.zero, Quaternion.identity);
            st.parent = parent;
            separatorList.Add(st);
            st.localScale = Vector3.one;
            st.localPosition = new Vector3(90 + (position - 1) * eachFriendSlotRange + 130, 0, 0);
        }

        FriendSlot friendSlot  = ((Transform)Instantiate(FriendSlotPrefab , Vector3.zero, Quaternion.identity)).GetComponent<FriendSlot>();
        friendSlot.transform.parent = parent;
        friendSlot.transform.localScale = Vector3.one;

        float tg = 90 + position * eachFriendSlotRange;
        if(wasSeparatorAdded || isToCeateSeparatorInFront)
        {
            tg += 70;
        }

        friendSlot.transform.localPosition = new Vector3(tg, 0, -5);

        return friendSlot;
    }

	/// <summary>
	/// One row of the ranked strip: rank is the 1-based place in the sorted list that includes the
	/// player, and isUser marks the player's own row.
	/// </summary>
	struct ScoreRank
	{
		public int score;
		public int rank;
		public string socialId;
		public bool isUser;
	}

	/// <summary>
	/// Builds up to numberOfSlot rows (7 by default) from friends with positive scores plus the
	/// player, sorted high to low. Returns null when numberOfSlot is below 3, and only the player
	/// at rank 1 when no friend has a positive score.
	/// </summary>
	private List<ScoreRank> GetScoreRank(FriendScoreLevel friendScoreLevel, int userScore , int numberOfSlot=7)
	{
		if (numberOfSlot <3)
			return null;
		
		List<ScoreRank> scoreRanks = new List<ScoreRank>();
		
		if (friendScoreLevel == null || friendScoreLevel.FriendScoreList.Count(m => m.Score >0) == 0)
		{
			scoreRanks.Add(new ScoreRank(){score = userScore, rank = 1, isUser = true});
			return scoreRanks;
		}
		
		List<FriendScore> friendScores = friendScoreLevel
			.FriendScoreList
			.FindAll(m => m.Score > 0)
			.OrderByDescending(n=>n.Score)
			.ToList();
		
		// The player goes before the first friend with a strictly lower score, so on a tie the
		// friend ranks higher; -1 means every friend scores at least as much, and the player is
		// appended last.
		int userIndex = friendScores.FindIndex(m => m.Score < userScore);
		
		if (userIndex == -1)
		{
			friendScores.Add(new FriendScore(){Score = userScore, SocialId = "Me"});
		}
		else
		{
			friendScores.Insert(userIndex, new FriendScore(){Score = userScore, SocialId = "Me"});
		}
		
		// Either the whole list fits, or the player lands within the first numberOfSlot places:
		// take the top entries in order. E.g. friends at 500, 300 and 100 with the player at 200
		// give ranks 1 to 4, the player third.
		if (friendScores.Count <= numberOfSlot || (userIndex < numberOfSlot && userIndex >=0))
		{
			int numOfResult = friendScores.Count <= numberOfSlot ? friendScores.Count : numberOfSlot; 
			int rank =1;
			foreach (FriendScore friendScore in friendScores.GetRange(0, numOfResult))
			{
				scoreRanks.Add(new ScoreRank(){score = friendScore.Score, socialId = friendScore.SocialId, isUser = friendScore.SocialId == "Me", rank = rank++});
			}
		}
		else
		{
			// Otherwise shows the top numberOfSlot - 3 entries (4 by default), then three entries
			// around the player with their true ranks; e.g. ten friends all above the player:
			// indexes 0 to 3 as ranks 1 to 4, then 8, 9 and 10 as ranks 9, 10 and 11. The insert
			// pushed a friend to userIndex + 1, so that index exists.
			for (int i=0; i < numberOfSlot-3; i++)
			{
				FriendScore friendScore = friendScores[i];
				scoreRanks.Add(new ScoreRank(){score = friendScore.Score, socialId = friendScore.SocialId, isUser = friendScore.SocialId == "Me", rank = 1+i});
			}
			
			int startIndex = userIndex == -1 ? friendScores.Count - 3 : userIndex-1;
			int endIndex = userIndex == -1 ? friendScores.Count - 1 : userIndex+1;
			
			for (int i=startIndex; i <= endIndex; i++)
			{
				FriendScore friendScore = friendScores[i];
				scoreRanks.Add(new ScoreRank(){score = friendScore.Score, socialId = friendScore.SocialId, isUser = friendScore.SocialId == "Me", rank = 1+i});
			}
		}
		
		return scoreRanks;
	}
	
	private void ClearFriendSlot()
	{
		// Destroys every slot and separator from the previous build and empties both lists, so
		// repeated SetupFriendSlot calls do not stack objects.
		for (int i = 0; i < friendSlotList.Count; i ++)
		{
			Destroy(friendSlotList[i].gameObject);
		}
		
		friendSlotList.Clear();

		for (int i = 0; i < separatorList.Count; i ++)
		{
			Destroy(separatorList[i].gameObject);
		}

		separatorList.Clear();
	}
	
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
        // The slider only gets input with a valid session, matching SetupFriendSlot, which
        // disables it otherwise; its result does not stop routing, so the slots still receive the
        // same event.
        if (PPLSDK.IsLoggedInWithValidSession)
        {
			if (slider != null && slider.ProcessInput(pressed, hold, released, ray))
			{
				
			}
		}

		// The first slot that takes the press ends the loop; the slider's IsValidClick is passed
		// along with the event.
		foreach (FriendSlot slot in friendSlotList)
		{
			if (slot.ProcessInput(pressed, hold, released, ray, slider.IsValidClick))
				return true;
		}
		
		return false;
	}
}
