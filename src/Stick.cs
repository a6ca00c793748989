/*
 * Base for equippable sticks, which need no slots, hold up to 10 charges and always require a tile
 * to be selected. GenericStick ties a stick type to its flow class: Init first restores the
 * stick's saved state and then creates and initialises a fresh flow bound to the stick.
 */
using UnityEngine;
using GameScenes.Utils.Board;

public class Stick : ItemWithFlow
{
    public override bool    IsEquipable                 { get { return true; } }
    public override int     SlotsRequired               { get { return 0; } }
    public override int     MaxCharge                   { get { return 10; } }
    public override int     ChargesUsedForDischarge     { get { return 0; } }
    public override float   SecondsPerCharge            { get { return 0; } }
    public override int     StarsToUnlock               { get { return 0; } }
    public override int     LevelToUnlock               { get { return 0; } }
    public override bool    RequireTileSelect           { get { return true; } }
    /// <summary>
    /// Defaults to one charge; the coloured sticks override it, and ItemFlow discharges this amount
    /// from the main battery.
    /// </summary>
    public virtual int      RequiredChargesToActivate   { get { return 1; } }

    public virtual void Init(int level, int charge, float secondsUntilNextCharge, bool isEquipped, bool isNew)
    {
        Level                           = level;
        Charges                         = charge;
        SecondsUntilNextCharge          = secondsUntilNextCharge;
        IsEquipped                      = isEquipped;
        IsNew                           = isNew;
    }
}

public class GenericStick<T> : Stick where T : ItemFlow, new()
{
    public override void Init(int level, int charge, float secondsUntilNextCharge, bool isEquipped, bool isNew)
    {
        base.Init(level, charge, secondsUntilNextCharge, isEquipped, isNew);

        // A new flow is built on every Init, which replaces any earlier one; flow.Init must follow
        // so its state delegates are registered before activation.
        flow    = new T();
        flow.Init(this);
    }
}
