/*
 * Holds the game's user-facing text as public string fields, each initialised with its English
 * wording, and finds any one of them at run time by the field's name. GetTextByName reads a
 * field's value through reflection and turns each literal backslash-n pair into a real line break.
 * When no field matches, it logs an error and returns the requested name itself. IsFieldExist runs
 * the same lookup but only reports whether a public field of that name is present, so a caller can
 * test a name before asking for its text. Because lookup is by string, a field's name is its key:
 * renaming a field leaves every string that pointed at it unresolved, while adding a field makes
 * it reachable with no other change.
 */
using System;
using System.Linq;

/// <summary>
/// There is no constructor and no readonly field, so every new instance starts with the English
/// defaults written below. Assigning to a field changes what GetTextByName returns for that
/// instance only, since all the texts are instance fields.
/// </summary>
public class LocalizationResources
{
    /// <summary>
    /// FontName is a public field like the rest, so GetTextByName also answers for the name
    /// "FontName" and returns whatever it currently holds, starting with the empty value assigned
    /// here.
    /// </summary>
    public string FontName = string.Empty;
    /// <summary>
    /// The Info...Briefing fields form one group with one text per goal type: sand, bring-down,
    /// move score, time score and order, with the boss text further down.
    /// </summary>
    public string InfoSandBriefing = "Clear all the sand!";
		
    /// <summary>
    /// The \n here is a C# escape, so the stored string already contains a real line break before
    /// GetTextByName runs. The Replace in that method leaves such breaks alone and only rewrites a
    /// literal backslash followed by n.
    /// </summary>
    public string InfoBringDownBriefing = "You did not make all \nthe pendants fall.";

    /// <summary>
    /// {0} is a composite-format placeholder that GetTextByName returns unfilled. For example,
    /// passing the returned text and 5000 to string.Format gives "Reach 5000 score!".
    /// </summary>
    public string InfoMoveScoreBriefing = "Reach {0} score!";

    /// <summary>
    /// The wording matches InfoMoveScoreBriefing, but the two are separate fields with separate
    /// names, so one can be reworded or reassigned without touching the other.
    /// </summary>
    public string InfoTimeScoreBriefing = "Reach {0} score!";
		
    public string InfoOrderBriefing = "Fill up the order items!";

    /// <summary>
    /// InfoBoss, InfoBossDetail and InfoBossBriefing are three independent keys for the boss goal.
    /// GetTextByName treats them no differently from any other field.
    /// </summary>
    public string InfoBoss = "This is a Boss Level";
    public string InfoBossDetail = "Feed Boss with the ordered items to complete this level";
    public string InfoBossBriefing = "Feed Boss with the ordered items!";

    /// <summary>
    /// DebriefingWin and DebriefingLose are a pair of end-of-level texts that are looked up
    /// separately by name.
    /// </summary>
    public string DebriefingWin = "Level completed, well done!";

    public string DebriefingLose = "Level failed, you didn't reach the goal";

    /// <summary>
    /// Level, Continue, Loading and Download are single-word labels. Their names differ from the
    /// longer keys only in length, and lookup matches the whole name exactly, so "Level" never
    /// resolves to "LevelXBossName"-style fields.
    /// </summary>
    public string Level = "Level";

    public string Continue = "Continue";

    public string Loading = "Loading";

    public string Download = "Download";

    /// <summary>
    /// The three option titles are distinct keys for the same dialog heading in different places.
    /// Lookup is case-sensitive, so "optiontitle" would not find OptionTitle and would come back as
    /// the name itself.
    /// </summary>
    public string OptionTitle = "Options";
    public string OptionTitleOnWelcomeScreen = "Settings";
    public string OptionTitleOnMGS = "Pause";
		
    /// <summary>
    /// OptionQuitOnLevelSelect and OptionQuitOnMGS are the two quit-button labels paired with the
    /// titles above.
    /// </summary>
    public string OptionQuitOnLevelSelect = "Leave Map";
    public string OptionQuitOnMGS = "End Level";
		
    /// <summary>
    /// The Fail... fields are one text per reason a level can end in failure. The wording of each
    /// is returned exactly as written here, apart from backslash-n pairs.
    /// </summary>
    public string FailQuit = "You pressed the Quit button";
    public string FailShuffle = "No more combinations!";
    public string YouFailed = "You Failed";
    public string FailSand = "You did not cleared all the sand!";
    public string FailBringDown = "You did not bring down all the Buckets!";
    public string FailMoveScore = "You did not reach the target score!";
    public string FailTimeScore = "You did not reach the target score in time!";
    public string FailOrder = "You did not complete the Order!";
    public string FailBoss = "You did not free the Guardian!";

    /// <summary>
    /// Ask... and Send... are paired request and gift texts. SendMoreMove and SendMapPiece each
    /// hold a {0} that GetTextByName leaves for the caller's formatting.
    /// </summary>
    public string AskMoreMove = "Ask More Move!";
    public string AskHeart = "Ask You To Send A Heart!";
    public string AskMapPiece = "Needs Companions to Adventure Forth!";
    public string SendMoreMove = "Sends Extra Move For Level {0}";
    public string SendHeart = "Gave You A Heart!";
    public string SendMapPiece = "Gave You A Map For {0}";

    /// <summary>
    /// Two request titles share the same wording while the send titles differ. Each remains its own
    /// key.
    /// </summary>
    public string AskTicketRequestTitle = "These friends can help you out!";
    public string AskPassportRequestTitle = "These friends can help you out!";
    public string SendTicketRequestTitle = "Gave a heart to your friend!";
    public string SendPassportRequestTitle = "Here is your passport!";

    /// <summary>
    /// Chapter names use a fixed prefix followed by an id. A name built by joining the prefix and a
    /// number, such as "Chapter" + 10003, reaches Chapter10003 and returns "Crimson Plateau". An id
    /// outside 10001 to 10008 has no field, so it logs an error and comes back as the built name.
    /// </summary>
    public string Chapter10001 = "Glitter Grassland";
    public string Chapter10002 = "Windy Steppe";
    public string Chapter10003 = "Crimson Plateau";
    public string Chapter10004 = "Slimy Swamp";
    public string Chapter10005 = "Moonlit Hills";
    public string Chapter10006 = "Hoplites Rally";
    public string Chapter10007 = "Grotan Grove";
    public string Chapter10008 = "Driftwood Deluge";

    /// <summary>
    /// Languages and News are plain labels with no placeholders or line breaks.
    /// </summary>
    public string Languages = "Languages";
    public string News = "NEWS";

    public string FailBombDetail = "You let a Time Bomb Explode!";

    /// <summary>
    /// The Intro... texts are short goal prefixes, one per goal kind, returned without any joining
    /// to a count or item name.
    /// </summary>
    public string IntroScore = "Reach Score";
    public string IntroMud = "Clear all";
    public string IntroOrder = "Collect all";
    public string IntroBoss = "Feed Boss with";
    public string IntroDrop = "Reach the bottom";

    public string FirstFacebookTitle2 = "Connect to Facebook!";
    /// <summary>
    /// The two escaped line breaks split this value into three bullet lines, each starting with "*
    /// ", before any lookup takes place.
    /// </summary>
    public string FirstFacebookBody2 = "* Play with friends\n* Get free gifts from friends\n* Compete for Highscore";

    public string YourGold = "Your Gold";

    /// <summary>
    /// {0} is left in place by GetTextByName. Formatting with "50%" would yield "get 50% more".
    /// </summary>
    public string GetMorePercent = "get {0} more";

    //Game
    public string OutOfMoves = "Out of moves!";

    /// <summary>
    /// The escaped line break makes this a two-line label, "Continue" above "Playing?".
    /// </summary>
    public string ContinuePlaying = "Continue\nPlaying?";

    /// <summary>
    /// The + before {0} is literal text, so formatting with 5 gives "Add +5 Moves for". Any price
    /// that follows would have to be appended by the caller, because this value ends after "for".
    /// </summary>
    public string AddMovesForGold = "Add +{0} Moves for";

    /// <summary>
    /// The escaped line break splits the sentence after "to".
    /// </summary>
    public string RefillHeartsToKeepPlaying = "Refill all hearts to\nkeep playing!";

    public string RefillForGold = "Refill for";

    /// <summary>
    /// The value ends after "in", with no placeholder, so any time shown after it is not part of
    /// this string.
    /// </summary>
    public string PlusOneHeartIn = "+1 heart in";

    /// <summary>
    /// OutOfHearts and FillUpHearts are stored in upper case, and GetTextByName changes no casing.
    /// </summary>
    public string OutOfHearts = "OUT OF HEARTS!";

    public string FillUpHearts = "FILL UP HEARTS!";

    //Map Overview
    public string FacebookLogoutConfirm = "Do you really want to\nlog out of Facebook?";

    public string FacebookLogoutWarning = "All progress will be only saved\nlocally and might be lost.";

    /// <summary>
    /// As with RefillForGold, the value stops at "for" and holds no amount.
    /// </summary>
    public string UnlockForGold = "Unlock for";

    public string SearchForHelp = "SEARCH FOR HELP";

    /// <summary>
    /// The space before the escaped line break stays at the end of the first line.
    /// </summary>
    public string AskFriendsForChapterUnlock = "Ask as many friends as you can or get \ninstant access by using Gold Bars!";

    /// <summary>
    /// GetHelpFromYourFriendsTo and ProgressToTheNextChapter are the two halves of one sentence,
    /// stored and looked up as separate keys.
    /// </summary>
    public string GetHelpFromYourFriendsTo = "Get help from your friends to";

    public string ProgressToTheNextChapter = "progress to the next chapter.";

    public string UnlockTheNewChapter = "UNLOCK THE NEW CHAPTER";

    //Invite
    public string ComingSoon = "Coming Soon!";

    public string ConnectToGetAllUpdates = "Connect with us and\nget all the latest updates";

    public string Invite = "Invite";

    public string Friend = "Friend";

    public string Welcome = "Welcome";

    /// <summary>
    /// The field name and its wording differ, and lookup goes only by the field name,
    /// "CollectAndHelpAll".
    /// </summary>
    public string CollectAndHelpAll = "Select & Help all";

    //Message

    public string MessageCenterNoMessage = "You have no messages.";

    /// <summary>
    /// The HowToPlay values equal their own field names. A successful lookup of "HowToPlay3"
    /// therefore returns the same string as the fallback for a name with no field. The two cases
    /// differ only in that the fallback also logs an error.
    /// </summary>
    public string HowToPlay = "HowToPlay";
    public string HowToPlay1 = "HowToPlay1";
    public string HowToPlay2 = "HowToPlay2";
    public string HowToPlay3 = "HowToPlay3";
    public string HowToPlay4 = "HowToPlay4";
    public string HowToPlay5 = "HowToPlay5";

    /// <summary>
    /// All six StartBooster fields hold the same value, so all six keys return identical text until
    /// one of them is reassigned on an instance.
    /// </summary>
    public string StartBoosterSurroundDesc = "StartBooster_Desc";
    public string StartBoosterLineDesc = "StartBooster_Desc";
    public string StartBoosterColorDesc = "StartBooster_Desc";
    public string StartBoosterSurroundTitle = "StartBooster_Desc";
    public string StartBoosterLineTitle = "StartBooster_Desc";
    public string StartBoosterColorTitle = "StartBooster_Desc";
    /// <summary>
    /// {0} is kept for the caller, e.g. formatting with "Golden Idol" gives "Get Golden Idol".
    /// </summary>
    public string GetPermenantBooster = "Get {0}";

    /// <summary>
    /// The Permanant... titles and descriptions pair up by the word between the prefix and the
    /// Title or Desc suffix. For example, the key "PermanantBoosterGoldIdol" + "Desc" resolves to
    /// the text starting "Add more extra 2 distant".
    /// </summary>
    public string PermanantBoosterPlusMaxHeartTitle = "Heart Bucket";
    public string PermanantBoosterGoldIdolTitle = "Golden Idol";
    public string PermanantBoosterDiamondIdolTitle = "Diamond Idol";
    public string PermanantBoosterFastHeartCooldownTitle = "Heart Cooldown";

    public string PermanantBoosterPlusMaxHeartDesc = "Gives you 3 extra Heart slot! This will be with you forever!";
    public string PermanantBoosterGoldIdolDesc = "Add more extra 2 distant while dragging the cube around!";
    public string PermanantBoosterDiamondIdolDesc = "Add more extra 2 moves every time you start the level.";
    public string PermanantBoosterFastHeartCooldownDesc = "Your heart refill much faster! Cut down wait time by 50%!";
    /// <summary>
    /// NotificationMessageForLottoResult and NotificationActionForLottoResult are stored as a
    /// message and a button label with separate keys.
    /// </summary>
    public string NotificationMessageForLottoResult = "You have finished the search in Jewel Cubes!";
    public string NotificationActionForLottoResult = "Play";
    public string NotificationHeartFull = "Your stick is fully charged, let's play!";
    /// <summary>
    /// The Notification fields with a number suffix are reachable only by their exact names. A
    /// number with no matching field, such as "Notification12", falls back to the name with a
    /// logged error.
    /// </summary>
    public string Notification2 = "You're ready to fight the shadows, let's go!";
    public string Notification24 = "Gem kingdoms are waiting, let's go!";
    public string Notification48 = "Savior! You are needed to save the Jewel Cubes!";
    public string Notification72 = "The Darkness is taking over, let's fight!";
    public string Notification168 = "The Gem Kings need you! Play Jewel Cubes!";
    public string Thankyou = "Thank you";
    public string BetaGreetingMessage = "Thanks for joining\nJewel Cubes Beta.\nFor discussion and suggestion\nplease join the community!";
    public string StartBoosterActivateButton = "Activate";
    /// <summary>
    /// As with HowToPlay, BetaThankyouMessage, AdText and ComingSoonMessage below hold their own
    /// names, so their lookups look the same as a failed lookup except for the log.
    /// </summary>
    public string BetaThankyouMessage = "BetaThankyouMessage";
    public string AdText = "AdText";
    public string Follow = "Follow";
    /// <summary>
    /// The value holds both an escaped line break and a placeholder. Formatting with 3 gives "Has
    /// been stuck for " on one line and "3 days! Send help with extra moves!" on the next.
    /// </summary>
    public string ReengageMoreMove = "Has been stuck for \n{0} days! Send help with extra moves!";
    public string ReengageInvite = "Invite your friend to play with a nice Heart!";
    public string ReengageHeart = "Send help by sending a Heart!";
    public string SupportYourFriends = "Help your friends!";
    public string ComingSoonMessage = "ComingSoonMessage";


    /// <summary>
    /// The Newbie tutorial texts are laid out with several escaped line breaks each. Their line
    /// lengths are therefore set by the string itself rather than by any wrapping in GetTextByName.
    /// </summary>
    public string Newbie1Text1 = "Match 3 or more Gems \nby swiping two Gems \nnext to each other.";
    public string Newbie1Text2 = "You can swipe both \nhorizontally and vertically.";
    public string Newbie3Text3 = "Match 4 or 5 Gems\nin columns, rows, 'T' or\n'L' shapes to create\nthe 'Blast Tile'.";
    public string Newbie3Text4 = "Make matches on\ntop of the 'Blast Tile'\nto activate the Power Blast\nand collect a lot of\nGems in one go.";
    public string Newbie10Text1 = "OH NO!\nThe King Guardian Gem \nhas been possessed\nby the dark Shadow!";
    public string Newbie10Text2 = "Collect the needed Gems\n to free the King!";
    public string Newbie14Text1 = "WOW! Diamond stone!\n A very valuable mineral\n for my research!";
    public string Newbie14Text2 = "match the Gems\n to destroy the stone\nand collect the diamond.";
    public string Newbie25Text1 = "The Jewel cube is trapped in the Dark Thorn! We must rescue it ASAP!";
    public string Newbie25Text2 = "Hurry!! Make a match to free the Jewel cube.";
    public string NoCombineText = "No more\ncombinations";
    public string FailHeaderText = "You didn't complete\nthe objective";
    /// <summary>
    /// DailyQuestTitle, AchievementTitle, MyBag and InStore also hold their own names as values.
    /// </summary>
    public string DailyQuestTitle = "DailyQuestTitle";
    public string AchievementTitle = "AchievementTitle";
    public string MyBag = "MyBag";
    public string InStore = "InStore";
    /// <summary>
    /// {0} takes the remaining quest count. Formatting with 2 gives "You have 2 remaining daily
    /// quests in Jewel Cubes".
    /// </summary>
    public string QuestReminder = "You have {0} remaining daily quests in Jewel Cubes";
    public string UnclaimQuestReminder = "You still have 1 hour to claim your quest reward in Jewel Cubes";
    public string Newbie5Text1 = "This satchel slot is where \nwe can use our chosen Gizmo.";
    public string Newbie5Text2 = "Tap on the icon \nto use it.";
    public string Newbie2Text1 = "It's time to use this Green Stick and its ability.";
    public string Newbie2Text2 = "Sticks require a certain number of battery charges to use.";
    public string Newbie2Text3 = "This is the battery charge meter.";
    public string Newbie2Text4 = "We can not use the Stick ability if there are not enough \ncharges left to spend.";
    public string MoreSlots = "More slots";
    public string MoreSlotsDesc = "Add 4 slots permanently!!";
    public string ExtraSatchel = "Extra Satchel";
    public string ExtraSatchelDesc = "Carry 1 more item of stuff to use, permanently!!";
    public string DropPopupTitle = "Drop this stuff?";
    public string DropPopupDesc = "This action cannot be undone!";
    /// <summary>
    /// The two stuff-slot warnings hold no line breaks or placeholders and are returned exactly as
    /// typed.
    /// </summary>
    public string StuffSlotFullWarning = "Your bag is full! Melt some gizmo into gold or sharing them with your friends.";
    public string StuffSlotEmptyWarning = "a good savior never fights the darkness empty-handed, grab something just in case!";
    /// <summary>
    /// "&amp;amp;" comes back from GetTextByName unchanged, because the method rewrites only
    /// backslash-n pairs and no other sequences.
    /// </summary>
    public string LoaderTip1 = "Doubles the objective &amp; score.";
    public string LoaderTip2 = "Can destroy a single tough target in 1 hit.";
    public string LoaderTip3 = "Can summon a useful Cross Tile Blast.";
    public string LoaderTip4 = "Helps you have less problems with Shadows.";
    public string LoaderTip5 = "Gives you an extra charge in a puzzle.";
    public string LoaderTip6 = "Collect 1 diamond stone that is hard to get.";
    public string LoaderTip7 = "A great tool for clearing Dark Thorns.";
    public string LoaderTip8 = "Easier to unlock gates than using stars.";
    public string LoaderTip9 = "Don't go into a puzzle empty-handed!";
    /// <summary>
    /// LoaderTip1 through LoaderTip15 are consecutive, so a name built as "LoaderTip" + n resolves
    /// for n from 1 to 15. Any other n logs an error and returns the built name.
    /// </summary>
    public string LoaderTip10 = "Sticks help complete levels faster and easier for more stars!";
    public string LoaderTip11 = "Failing a level sometimes completes an Achievement!";
    public string LoaderTip12 = "Don't forget, using Stuff is always helpfull!";
    public string LoaderTip13 = "New Daily Quests roll out everyday!";
    public string LoaderTip14 = "Helps collect Gems that are out of reach!";
    public string LoaderTip15 = "Blow away annoying obstacles!";
    public string YourBagIsFull = "Your bag is full!";
    public string FindStick = "You don't own this stick yet. Better find it soon!";
    public string ConfirmClaimDesc = "If you get this gizmo, You will have to make room for it.";
    /// <summary>
    /// Formatting with 2 gives "Drop 2 more stuff to continue!". DropRequireDesc is the separate
    /// detail line.
    /// </summary>
    public string DropRequireHeader = "Drop {0} more stuff to continue!";
    public string DropRequireDesc = "Your bag is still to heavy.";
    /// <summary>
    /// Boss names exist only for levels 10, 20, 35, 50, 65, 80 and 95. "Level20BossName" returns
    /// "Red Gem King", while "Level30BossName" has no field, so it logs an error and returns
    /// "Level30BossName".
    /// </summary>
    public string Level10BossName = "Green Gem King";
    public string Level20BossName = "Red Gem King";
    public string Level35BossName = "Violet Gem King";
    public string Level50BossName = "Blue Gem King";
    public string Level65BossName = "Orange Gem King";
    public string Level80BossName = "Pink Gem King";
    public string Level95BossName = "Yellow Gem King";
    public string SmeltingInfoHeader = "This is smelting place";
    /// <summary>
    /// The Tutorial_Beacon and Minions fields also equal their own names.
    /// </summary>
    public string Tutorial_BeaconText1 = "Tutorial_BeaconText1";
    public string Tutorial_BeaconText2 = "Tutorial_BeaconText2";
    public string Tutorial_BeaconText3 = "Tutorial_BeaconText3";
    public string Tutorial_BeaconText4 = "Tutorial_BeaconText4";
    public string Tutorial_StrongMinionsText1 = "Tutorial_StrongMinionsText1";
    public string Tutorial_StrongMinionsText2 = "Tutorial_StrongMinionsText2";
    public string Tutorial_WeakMinions1 = "Tutorial_WeakMinions1";
    public string Tutorial_WeakMinions2 = "Tutorial_WeakMinions2";
    public string Tutorial_WeakMinions3 = "Tutorial_WeakMinions3";
    public string MeltRemindHeader = "Keep pouring'em";
    public string MeltRemindDesc = "Keep more gizmos to make a gold. You can melt some more at anytime.";
    public string StuffMapEmptyWarning = "All the gizmo you found along your journey are stored here.";
    public string FurnaceWelcomeHeader = "Furnace is ready to melt your gizmos!! Let's melt 'n' and get gold ";
    /// <summary>
    /// The Tutorial_ texts are numbered within each topic, so each topic's lines are fetched by
    /// name one by one. They hold no placeholders.
    /// </summary>
    public string Tutorial_HandHoldStick1 = "With these much objective left we may fail the puzzle!";
    public string Tutorial_HandHoldStick2 = "Let use the Green Stick to help collect the Gems!";
    public string Tutorial_Bag_Introduction1 = "Here's our first satchel slot! It's show Gizmo(s) we will bring into the puzzle.";
    public string Tutorial_Bag_Introduction2 = "We can unlock more slots by keep continuing our adventure!";
    public string Tutorial_HandHoldGizmo1 = "Look like we not gonna made 3 stars and missed the big Prize?";
    public string Tutorial_HandHoldGizmo2 = "This Gizmo may help we finish level faster and earn more bonus score, Tap this Gizmo to see what it can do!";
    public string Tutorial_Change_Stick1 = "Congratulations! You have a new Stick to use!!!";
    public string Tutorial_Change_Stick2 = "You can tap this area to view what's new in your inventory.";
    public string Tutorial_Drop1 = "The bag was full, you need to select these Gizmos for smelting to clear space.";
    public string Tutorial_Drop2 = "when you are done, Tap this Smelting button to begin smelting Gizmo and earn a Gold!";
    public string Tutorial_Enter_Bag1 = "Look! We got something new in our bag!";
    public string Tutorial_Enter_Bag2 = "You can tap on this icon to view it later.";
    public string Tutorial_Select_Stick1 = "TAP ON THE STICK ICON TO SELECT IT AND VIEW ITS INFORMATION";
    public string Tutorial_Select_Stick2 = "REMEMBER! THE ONE SELECTED WILL BE USED IN THE PUZZLE";
    /// <summary>
    /// The text states a 10-minute refill, but it is only display wording: nothing here reads or
    /// enforces a timer.
    /// </summary>
    public string Tutorial_Stick_Intro1 = "This battery holds the charges needed for each Stick. It will replenishing 1 charge every 10 minutes.";
    public string Tutorial_Stuff1 = "This bag holds all of our Gizmo(s).";
    public string Tutorial_Stuff2 = "Let's tap on one to view the information and select it for use in a puzzle.";
    /// <summary>
    /// Each STID id has a _Name, _Info and _Lore field. A name built as "STID0002" + "_Info"
    /// resolves to "Cause a Blast effect on a 3X3 tile". A suffix with no field, such as "_Desc",
    /// falls back to the name.
    /// </summary>
    public string STID0001_Name = "Green Stick";
    public string STID0001_Info = "Add +1 to gems on 3x3 tiles and collect them";
    public string STID0001_Lore = "The green light represent power of nature and growth. Empowered by the gift of nature this stick will increase the number of gems you can collect.";
    public string STID0002_Name = "Red Stick";
    public string STID0002_Info = "Cause a Blast effect on a 3X3 tile";
    public string STID0002_Lore = "The fire was red, It's blaze with light. Summon a circle of fire that will gradually burn everything and help you collect your objectives.";
    public string STID0003_Name = "Violet Stick";
    public string STID0003_Info = "Destroy any object on 1 select tile";
    public string STID0003_Lore = "The powerful force of nature, Violet light of thunder will strike anyone who stand against the Jewel cubes master.";
    public string STID0004_Name = "Yellow Stick";
    public string STID0004_Info = "Destroy object on 3 random tiles";
    public string STID0004_Lore = "The light of sparking star that fall down upon earth. Call from the heaven and make the star fall to vaporize all the ground.";
    public string STID0005_Name = "Orange Stick";
    public string STID0005_Info = "Remove 1 layer mud on 3x3 tile";
    public string STID0005_Lore = "The orange color of earth and dirt. Call upon the rich mineral mud for those who seek fortune.";
    public string STID0006_Name = "Blue Stick";
    public string STID0006_Info = "Turn 1 row of cube into the same color";
    public string STID0006_Lore = "The blue water of flow and change. Create the force of wave that will move both cubes position and destiny.";
    public string STID0007_Name = "Pink Stick";
    public string STID0007_Info = "Banish 1 select Shadow minion";
    public string STID0007_Lore = "The most powerful power in the universe, Love - a Holy aura of pink light that will banish any evil dark Shadow minion!!";
    /// <summary>
    /// STUT items follow the same id plus _Name, _Info and _Lore pattern as the sticks. Their ids
    /// are grouped by the leading digit after STUT, e.g. STUT1001 to STUT1008 and STUT2001 to
    /// STUT2005.
    /// </summary>
    public string STUT1001_Name = "Mini Power Stone";
    public string STUT1001_Info = "Increases gem worth by 2 points";
    public string STUT1001_Lore = "A mini, shining stone that can increase the value to one of the gems on the puzzle board.";
    public string STUT1002_Name = "Spirit Powder";
    public string STUT1002_Info = "Collect gem that needed to complete the level on 3x3 Tiles.";
    public string STUT1002_Lore = "Mystical spirit powder that mysteriously collects only the specific Jewel Cubes needed to complete the level.";
    public string STUT1003_Name = "Smoke Bomb";
    public string STUT1003_Info = "Reshuffles the game board";
    public string STUT1003_Lore = "Smoke can conceal Gems from the eye of the Shadow and its Minions, allowing all of the Gems to shuffle their position.";
    public string STUT1004_Name = "Mini Grenade";
    public string STUT1004_Info = "Deal 1 hit of damage to a tile";
    public string STUT1004_Lore = "Toss one of these explosives onto a tile to cause some minor damage.";
    public string STUT1005_Name = "Pixie Dust";
    public string STUT1005_Info = "Remove a layer of mud for 1 tile";
    public string STUT1005_Lore = "Beautiful dust obtained from Pixies that has the effect to make Mineral Mud easier to collect.";
    public string STUT1006_Name = "Stone Powder";
    public string STUT1006_Info = "Collect 1 Diamond Stone";
    public string STUT1006_Lore = "Special alchemy powder that will melt down the stone and allow you to collect Diamond inside.";
    public string STUT1007_Name = "Shadow Dust";
    public string STUT1007_Info = "Add a layer of mud to 1 tile";
    public string STUT1007_Lore = "Dark color dust obtained from the Shadow Minions that can be use to grow Mineral Mud for collecting.";
    public string STUT1008_Name = "Sleeping Powder";
    public string STUT1008_Info = "Make every shadow creature inactive during next move";
    public string STUT1008_Lore = "Sleeping Powder that can put Shadow Minions to sleep for a short period of time.";
    public string STUT2001_Name = "Power Stone";
    public string STUT2001_Info = "Increase gem worth by 5 points";
    public string STUT2001_Lore = "A stone that adds slightly more value to Gems on the game board than the Mini Gemstone.";
    public string STUT2002_Name = "Mini Snack";
    public string STUT2002_Info = "Add 1 extra move";
    public string STUT2002_Lore = "A mini snack that gives you more strength and nourishment to keep going.";
    public string STUT2003_Name = "Small Battery";
    public string STUT2003_Info = "Refill 2 stick charges";
    public string STUT2003_Lore = "A little bit of battery power that provides small boost of charge to the Stick.";
    public string STUT2004_Name = "Grenade";
    public string STUT2004_Info = "Deal 1 hit of damage to a '+' shape area";
    public string STUT2004_Lore = "A much more powerful explosive that can destroy surround object.";
    public string STUT2005_Name = "Pixie Wing";
    public string STUT2005_Info = "Remove 1 layer of mud in a 3X3 area";
    public string STUT2005_Lore = "When Pixie Dust is just not enough, Use Pixie Wings to collect Mineral Mud a lot quicker.";
    public string STUT3001_Name = "Small Booby Trap";
    public string STUT3001_Info = "Create a Surround Tilebomb on 1 tile that blasts a 3X3 area";
    public string STUT3001_Lore = "Specially conjures up an Area Tile Blast that effects anything with its radius of power.";
    public string STUT3002_Name = "Snack";
    public string STUT3002_Info = "Add 3 extra moves";
    public string STUT3002_Lore = "A snack that's bigger and tastier for more endurance.";
    public string STUT3003_Name = "Prism Powder";
    public string STUT3003_Info = "Doubles the score and increases each colleted object by 1 point";
    public string STUT3003_Lore = "Powder that was obtained via alchemic prism studies.";
    public string STUT4001_Name = "Booby Trap";
    public string STUT4001_Info = "Create a cross tilebomb on 1 tile";
    public string STUT4001_Lore = "A larger version of trap that can conjure up a more powerful Cross Tileblast.";
    public string STUT4002_Name = "Teleport Stone";
    public string STUT4002_Info = "Swap 2 gems between 2 different tiles";
    public string STUT4002_Lore = "A special stone from another dimension that allows Gems to move freely through many plains of existence.";
    public string STUT4003_Name = "Celestial Key";
    public string STUT4003_Info = "Used to unlock the gate in place of Gold";
    public string STUT4003_Lore = "A finely crafted key with a celestial aura that can unlock any dimensional gate.";
    public string STUT5001_Name = "Big Snack";
    public string STUT5001_Info = "Add 5 extra moves";
    public string STUT5001_Lore = "A premium sized snack that embraces you with the agility of an athlete, carrying you forward for nearly an eternity.";
    public string STUT5002_Name = "Large Battery";
    public string STUT5002_Info = "Charges a stick to full power";
    public string STUT5002_Lore = "Get fully charged with power from this colossal energy source!!";
    /// <summary>
    /// ChoiceA, ChoiceB and ChoiceC are three offer labels with fixed move counts written into the
    /// text.
    /// </summary>
    public string ChoiceA_OfferName = "+1 Move";
    public string ChoiceB_OfferName = "+3 Moves";
    public string ChoiceC_OfferName = "+5 Moves";
    /// <summary>
    /// BUNF offer texts all start with a move count and contain "&amp;amp;", returned as typed. The
    /// ids skip numbers, e.g. there is no BUNF21003 field, so such a name resolves to the fallback.
    /// </summary>
    public string BUNF21001_OfferText = "+1 move &amp; collect 3X3 gems";
    public string BUNF21002_OfferText = "+1 move &amp; collect 1 mud";
    public string BUNF21004_OfferText = "+1 move &amp; add +3 gems";
    public string BUNF21005_OfferText = "+1 move &amp; collect 1 stone";
    public string BUNF21006_OfferText = "+1 move &amp; destroy 1 object";
    public string BUNF22001_OfferText = "+1 move &amp; collect 3X3 muds";
    public string BUNF22002_OfferText = "+1 move &amp; 2 STICK charges";
    public string BUNF23001_OfferText = "+1 move &amp; X2 collect objective";
    public string BUNF31001_OfferText = "+3 moves &amp; coleect 3X3 gems";
    public string BUNF31002_OfferText = "+3 moves &amp; collect 1 mud";
    public string BUNF31003_OfferText = "+3 moves &amp; board reshuffle";
    public string BUNF31004_OfferText = "+3 moves &amp; add +3 gems";
    public string BUNF31005_OfferText = "+3 moves &amp; collect 1 stone";
    public string BUNF31006_OfferText = "+3 moves &amp; destroy 1 object";
    public string BUNF31007_OfferText = "+3 moves &amp; collect 3X3 gems";
    public string BUNF31008_OfferText = "+3 moves &amp; collect 3 gems";
    public string BUNF32001_OfferText = "+3 moves &amp; collect 3X3 muds";
    public string BUNF32002_OfferText = "+3 moves &amp; 2 STICK charge";
    public string BUNF32003_OfferText = "+3 moves &amp; add +5 gems";
    public string BUNF32004_OfferText = "+3 moves &amp; 2 STICK charges";
    public string BUNF33001_OfferText = "+3 moves &amp; X2 collect objective";
    public string BUNF33002_OfferText = "+3 moves &amp; get 1 area blast tile";
    public string BUNF35001_OfferText = "+3 moves &amp; full STICK charge";
    public string BUNF51001_OfferText = "+5 moves &amp; collect 3X3 gems";
    public string BUNF51002_OfferText = "+5 moves &amp; collect 1 stone";
    public string BUNF51003_OfferText = "+5 moves &amp; board reshuffle";
    public string BUNF51004_OfferText = "+5 moves &amp; destroy 1 object";
    public string BUNF52001_OfferText = "+5 moves &amp; 2 STICK charge";
    public string BUNF52002_OfferText = "+5 moves &amp; destroy cross area";
    public string BUNF52003_OfferText = "+5 moves &amp; collect 3X3 muds";
    public string BUNF52004_OfferText = "+5 moves &amp; add +5 gems";
    public string BUNF52005_OfferText = "+5 moves &amp; 2 STICK charges";
    public string BUNF53001_OfferText = "+5 moves &amp; X2 collect objective";
    public string BUNF54001_OfferText = "+5 moves &amp; get cross blast tile";
    public string BUNF55001_OfferText = "+5 moves &amp; full STICK charge";
    /// <summary>
    /// The BUNQ texts are one-item offers. Most end with "for", and none holds a placeholder.
    /// </summary>
    public string BUNQ10001_OfferText = "Get Add +3 gems for";
    public string BUNQ10002_OfferText = "Get collect 3X3 gems for";
    public string BUNQ10003_OfferText = "Get board reshuffle for";
    public string BUNQ10004_OfferText = "Destroy 1 object for";
    public string BUNQ10005_OfferText = "Get collect 1 mud for";
    public string BUNQ10006_OfferText = "Get collect 1 stone for";
    public string BUNQ20001_OfferText = "Get Add +5 gems for";
    public string BUNQ20004_OfferText = "Destroy cross area for";
    public string BUNQ20005_OfferText = "Get collect 3x3 muds for";
    public string BUNQ30001_OfferText = "Get 1 area blast tile";
    public string BUNQ30003_OfferText = "Get X2 objective for";
    public string BUNQ50002_OfferText = "Get full STICK charges for";
    public string ShopSpotIllusText = "Welcome to our shop! Let's buy some gizmos. It'll help you!!";
    /// <summary>
    /// EmergencyBatteryTimer ends with a trailing space that GetTextByName keeps, since Replace
    /// touches only backslash-n pairs.
    /// </summary>
    public string EmergencyBatteryTitle = "It has electrolyte";
    public string EmergencyBatteryDes = "You can activate emergency battery once per puzzle!";
    public string EmergencyBatteryTimer = "You can activate emergency battery in ";
    public string EmergencyBatteryAlreadyUsed = "You already used it!";
    public string EmergencyBatteryGrabThis = "Grab this!";
    /// <summary>
    /// FailConfirmationTitle and QuiteConfirmation are looked up by these exact names, whatever
    /// their wording.
    /// </summary>
    public string FailConfirmationTitle = "Just a little more to go";
    public string QuiteConfirmation = "Don't give up just yet!";
    /// <summary>
    /// Each DQT daily quest id has a _Name and a _Description field. Only the bomb-creation
    /// descriptions (DQT1013, DQT2012, DQT3008, DQT4007) carry a {0}, e.g. formatting
    /// DQT1013_Description with 12 gives "Create 15 bombs in level 12 before Jewel Blast".
    /// </summary>
    public string DQT1001_Name = "Precious Little Red Thing";
    public string DQT1001_Description = "Destroy 100 Red Jewel Cubes";
    public string DQT1002_Name = "Precious Little Green Thing";
    public string DQT1002_Description = "Destroy 100 Green Jewel Cubes";
    public string DQT1003_Name = "Precious Little Blue Thing";
    public string DQT1003_Description = "Destroy 100 Blue Jewel Cubes";
    public string DQT1004_Name = "Precious Little Yellow Thing";
    public string DQT1004_Description = "Destroy 100 Yellow Jewel Cubes";
    public string DQT1005_Name = "Precious Little Orange Thing";
    public string DQT1005_Description = "Destroy 100 Orange Jewel Cubes";
    public string DQT1006_Name = "Precious Little Violet Thing";
    public string DQT1006_Description = "Destroy 100 Violet Jewel Cubes";
    public string DQT1007_Name = "Precious Little Pink Thing";
    public string DQT1007_Description = "Destroy 100 Pink Jewel Cubes";
    public string DQT1008_Name = "Digging for Diamonds";
    public string DQT1008_Description = "Break 30 diamonds free from the stone";
    public string DQT1009_Name = "Flashy Flashy";
    public string DQT1009_Description = "Achieve a Flashy Combo";
    public string DQT1010_Name = "One Bit at a Time";
    public string DQT1010_Description = "Use a piece of stuff in a level";
    public string DQT1011_Name = "Powered Up";
    public string DQT1011_Description = "Use a stick 1 time in a level";
    public string DQT1012_Name = "Keep it Going";
    public string DQT1012_Description = "Complete 2 levels";
    public string DQT1013_Name = "Explosive Superiority";
    public string DQT1013_Description = "Create 15 bombs in level {0} before Jewel Blast";
    public string DQT1014_Name = "Spirit of Unity";
    public string DQT1014_Description = "Make 50 combinations";
    public string DQT1015_Name = "Shiny Little Stuff";
    public string DQT1015_Description = "Earn 1 piece of stuff as a reward";
    public string DQT2001_Name = "The Fiery Red";
    public string DQT2001_Description = "Combine 50 Red Jewel Cubes";
    public string DQT2002_Name = "The Leafly Green";
    public string DQT2002_Description = "Combine 50 Green Jewel Cubes";
    public string DQT2003_Name = "The Cloudy Blue";
    public string DQT2003_Description = "Combine 50 Blue Jewel Cubes";
    public string DQT2004_Name = "The Starry Yellow";
    public string DQT2004_Description = "Combine 50 Yellow Jewel Cubes";
    public string DQT2005_Name = "The Earthly Orange";
    public string DQT2005_Description = "Combine 50 Orange Jewel Cubes";
    public string DQT2006_Name = "The Misty Violet";
    public string DQT2006_Description = "Combine 50 Violet Jewel Cubes";
    public string DQT2007_Name = "The Flowery Pink";
    public string DQT2007_Description = "Combine 50 Pink Jewel Cubes";
    public string DQT2008_Name = "Triple Flash";
    public string DQT2008_Description = "Achieve 3 Flashy Combos";
    public string DQT2009_Name = "Two Bits at a Time";
    public string DQT2009_Description = "Use 2 pieces of stuff in a level";
    public string DQT2010_Name = "Charged Up";
    public string DQT2010_Description = "Use stick 2 times in a level";
    public string DQT2011_Name = "Path to Fame";
    public string DQT2011_Description = "Earn 100,000 score across any level";
    public string DQT2012_Name = "Explosive Supremecy";
    public string DQT2012_Description = "Create 20 bombs in level {0} before Jewel Blast";
    public string DQT2013_Name = "Might of Unity";
    public string DQT2013_Description = "Make 70 combinations";
    public string DQT2014_Name = "Piece of Cake";
    public string DQT2014_Description = "Complete a level without using a stick";
    public string DQT2015_Name = "Earned It";
    public string DQT2015_Description = "Earn 2 pieces of stuff as a reward";
    public string DQT3001_Name = "Transmutation";
    public string DQT3001_Description = "Earn 1 Gold Bars as a reward";
    public string DQT3002_Name = "Enchanting!";
    public string DQT3002_Description = "Achieve an Enchanting Combo";
    public string DQT3003_Name = "Edge of the Sky";
    public string DQT3003_Description = "Earn 1 more total star";
    public string DQT3004_Name = "Road to Victory";
    public string DQT3004_Description = "Earn 250,000 score across any level";
    /// <summary>
    /// DQT3005, DQT4005 and DQT6002 have no fields, so names built for them fall back to the name
    /// with a logged error.
    /// </summary>
    public string DQT3006_Name = "Worth the Effort";
    public string DQT3006_Description = "Use 3 pieces of stuff in a level";
    public string DQT3007_Name = "Keep it Rolling";
    public string DQT3007_Description = "Complete 5 levels";
    public string DQT3008_Name = "Tactical Superiority";
    public string DQT3008_Description = "Create 15 bombs in level {0} before Jewel Blast";
    public string DQT4001_Name = "Double Transmutation";
    public string DQT4001_Description = "Earn 2 Gold Bars as a reward";
    public string DQT4002_Name = "Fascinating!";
    public string DQT4002_Description = "Achieve a Fascinating Combo";
    public string DQT4003_Name = "Bringer of Light";
    public string DQT4003_Description = "Complete any Shadow Boss levels 4 times";
    public string DQT4004_Name = "Topping it up";
    public string DQT4004_Description = "Earn 3 stars on a level";
    public string DQT4006_Name = "Avenue of Conquerer";
    public string DQT4006_Description = "Earn 300,000 score across any level";
    public string DQT4007_Name = "Strategic Supremecy";
    public string DQT4007_Description = "Create 35 bombs in level {0} before Jewel Blast";
    public string DQT5001_Name = "Full Power";
    public string DQT5001_Description = "Use stick 5 times in one game";
    public string DQT5002_Name = "Adventure Forth";
    public string DQT5002_Description = "Complete a new level";
    public string DQT5003_Name = "Magnificent!";
    public string DQT5003_Description = "Achieve a Magnificent Combo";
    public string DQT5004_Name = "Infinity and Beyond";
    public string DQT5004_Description = "Earn 2 more total star";
    public string DQT5005_Name = "Highway of Champion";
    public string DQT5005_Description = "Earn 800,000 score across any level";
    public string DQT6001_Name = "Flash it in the Pan";
    public string DQT6001_Description = "Complete a new level without spending a stick charge";
    public string DQT6003_Name = "Magnifying Magnificent!";
    public string DQT6003_Description = "Achieve 2 Magnificent Combos";
    /// <summary>
    /// Each ACID id has a _Name and a _Description field, and every description after ACID0001
    /// holds a {0}. For example, formatting ACID0003_Description with 10 gives "Play and win any
    /// level 10 times.".
    /// </summary>
    public string ACID0001_Name = "Meet the Society";
    public string ACID0001_Description = "Connect to Facebook";
    public string ACID0002_Name = "Learning the Rope";
    public string ACID0002_Description = "Play and fail any level {0} time.";
    public string ACID0003_Name = "Walking the Walk";
    public string ACID0003_Description = "Play and win any level {0} times.";
    public string ACID0004_Name = "Gems Collector";
    public string ACID0004_Description = "Collect {0} Gems from making combinations.";
    public string ACID0005_Name = "The Violet Stick";
    public string ACID0005_Description = "Combine {0} Amethyst Gems";
    public string ACID0006_Name = "Discharging the Charges";
    public string ACID0006_Description = "Use a stick in any level {0} times";
    public string ACID0007_Name = "Bringer of the Light";
    public string ACID0007_Description = "Free {0} Gem Guardians";
    public string ACID0008_Name = "Novice Shadow Hunter";
    public string ACID0008_Description = "Earn 3 stars on level {0}";
    public string ACID0009_Name = "Acolyte Shadow Hunter";
    public string ACID0009_Description = "Earn 3 stars on level {0}";
    public string ACID0010_Name = "Stick Aplenty";
    public string ACID0010_Description = "Collect {0} sticks";
    public string ACID0011_Name = "People Person";
    public string ACID0011_Description = "Have {0} friends accepted invitation to the game";
    public string ACID0012_Name = "Loot Hoarding";
    public string ACID0012_Description = "Have {0} pieces of stuff piling up inside the backpack";
    public string ACID0013_Name = "Back for More";
    public string ACID0013_Description = "Complete {0} daily quests";
    public string ACID0014_Name = "Master of Leaves";
    public string ACID0014_Description = "Complete any level {0} times using the Green Stick";
    public string ACID0015_Name = "Master of Fire";
    public string ACID0015_Description = "Complete any level {0} times using the Red Stick";
    public string ACID0016_Name = "Master of Storm";
    public string ACID0016_Description = "Complete any level {0} times using the Violet Stick";
    public string ACID0017_Name = "Preseverance";
    public string ACID0017_Description = "Complete a level for the first time after failing it {0} times";
    public string ACID0018_Name = "Shadow Sweeper";
    public string ACID0018_Description = "Remove {0} tainted mud pads";
    public string ACID0019_Name = "Magnificent Person";
    public string ACID0019_Description = "Achieve {0} 'Magnificent' combos";
    public string ACID0020_Name = "Generous Fellow";
    public string ACID0020_Description = "Sent {0} pieces of stuff to friends";
    public string ACID0021_Name = "Master Tactician";
    public string ACID0021_Description = "Combine {0} cubes in one move";
    public string ACID0022_Name = "Expert Demolisher";
    public string ACID0022_Description = "Trigger {0} Blasts in any level before 'Jewel Blast' happens";
    public string ACID0023_Name = "DIAMONDS, MORE DIAMONDS!";
    public string ACID0023_Description = "Crack {0} Diamond Stones open";
    public string ACID0024_Name = "Throw More at it!";
    public string ACID0024_Description = "Use {0} Items of Stuff in any level";
    public string ACID0025_Name = "Fill up the Sky";
    public string ACID0025_Description = "Earn 3 stars on {0} levels";
    /// <summary>
    /// The remaining fields are screen and button labels with no placeholders, each reached by its
    /// own name.
    /// </summary>
    public string DailyQuestTitleDescription = "The quests are available in";
    public string DailyQuestSlotButton = "Get reward!";
    public string GizmoShopTitle = "GIZMO shop";
    public string BuyItemButton = "BUY";
    public string SmeltButton = "SMELT";
    public string BuySlotBackpackButton = "Expand the /n Backpack";
    public string DailyQuestSlotRewardText = "Reward";
    public string BriefPopupEquipmentTitle = "Equipment";
    public string PurchaseItemBuyPrefix = "Buy";
    public string InventoryPurchaseButton = "BUY IT FOR";
    public string GoldShopTitle = "Your Balance:";
    public string GameSceneScoreText = "Score";
    public string GameSceneMovesText = "Moves";
    public string GameSceneLevelText = "Level";
    public string FurnacePoptupTitle = "Furnace";
    public string GizmoBagPopupTitle = "Gizmos";
    public string SticksPopupTitle = "Sticks";
    /// <summary>
    /// ChargeFull is the last text field. Both methods below see exactly the public fields declared
    /// above.
    /// </summary>
    public string ChargeFull = "FULL";

    /// <summary>
    /// Returns the current value of the public field whose name matches exactly and
    /// case-sensitively, with literal backslash-n pairs turned into line breaks. For any name with
    /// no field, or with a null field value, it returns the name itself. The caller always gets a
    /// string back, apart from a null name.
    /// </summary>
    public string GetTextByName(string name)
    {
        // All failures are caught in one place, so a bad key never throws out of this method. It
        // logs instead.
        try
        {
            // GetField returns null when nothing matches, and the following GetValue call then
            // throws, which lands in the catch. A field reassigned to null also throws at ToString
            // and takes the same path. The verbatim @"\n" is two characters, backslash and n, and
            // is replaced with one newline character, so a value assigned at run time as Line
            // one\nLine two becomes two lines.
            return this.GetType().GetField(name).GetValue(this).ToString().Replace(@"\n", "\n");
        }
        catch (Exception)
        {
            // UnityEngine.Debug.LogError writes to Unity's log. Nothing is cached, so every
            // failing call for the same name logs again.
            UnityEngine.Debug.LogError("missing localization: " + name);
            // Returning the key keeps the screen showing something readable. For a null name,
            // GetField throws ArgumentNullException, which is caught here, so the log line ends
            // after the colon and null is returned.
            return name;
        }
    }

    /// <summary>
    /// Runs the same reflection lookup as GetTextByName but without try/catch. A null name
    /// therefore reaches the caller as the ArgumentNullException that Type.GetField throws.
    /// </summary>
    public bool IsFieldExist(string name)
    {
        // The check is only about the field being declared. A field whose value was set to null
        // still gives true, and GetTextByName would still fall back to the name for it.
        if (this.GetType().GetField(name) != null)
        {
            return true;
        }
        // Reached when GetField finds no public field, e.g. "Level30BossName" or "optiontitle". In
        // those cases GetTextByName would log an error and return the same string.
        return false;
    }
}
