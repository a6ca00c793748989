// Stand-in for the maker's in-house SDK: PPLIAP.PurchaseItemData, the item a shop button carries.
namespace PPLIAP
{
    public class PurchaseItemData
    {
    }
}
