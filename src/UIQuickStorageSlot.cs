// A slot of the quick-slot bar.
public class UIQuickStorageSlot : UIStorageSlot
{
}
