/*
 * Defines the red stick item: localized texts under STID0002 keys, a red icon sprite, four charges
 * to activate and effect id 21, with its board behaviour supplied by RedStickFlow through
 * GenericStick.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes;

public class RedStick : GenericStick<RedStickFlow>
{
    public override string  Name                        { get { return Localization.T("STID0002_Name"); } }
    public override string  Description                 { get { return Localization.T("STID0002_Info"); } }
    public override string  LongDescription             { get { return Localization.T("STID0002_Lore"); } }
    public override string  IconSprite                  { get { return "Stick_Red"; } }
    public override int     RequiredChargesToActivate   { get { return 4; } }
    public override int     SfxId                       { get { return 21; } }
}
