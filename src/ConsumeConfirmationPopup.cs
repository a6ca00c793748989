/*
 * Confirmation popup that keeps the base behaviour but finds its confirm and cancel buttons under
 * differently named containers.
 */
using UnityEngine;

public class ConsumeConfirmationPopup : BaseConfirmationPopup
{
    protected override string ConfirmButtonPath { get { return "RootContainer/Main/ButtonContainer/ConfirmButton/Button"; } }

    protected override string CancelButtonPath { get { return "RootContainer/Main/ButtonContainer/CancelButton/Button"; } }
}
