/*
 * Placeholder action view that does nothing when selected or performed. It is available only while
 * the current phase names exactly this type as its default action view.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class EmptyActionView : ActionView
{
    public EmptyActionView()
    {
    }

    public override bool IsAvaliable(params object[] args)
    {
        // GetType compares the runtime type, so a subclass would need its own type named as the
        // default.
        return SHModel.Instance.Phase.DefaultActionViewType == GetType();
    }

    public override void UpdateRestrictions()
    {
    }

    public override bool BeforeSelectAction(ActionView previousActionView, params object[] args)
    {
        return false;
    }

    public override void SelectAction(params object[] args)
    {
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
    }


    public override void ConfirmationTileChanged(SHTileModel tile)
    {
    }

    public override void CancelAction()
    {
    }
}
