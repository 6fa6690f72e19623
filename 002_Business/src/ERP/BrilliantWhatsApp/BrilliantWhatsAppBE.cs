/*
 * Declares an empty public class with no members, state or behavior.
 */
namespace Business.ERP.BrilliantWhatsApp;
#nullable disable
public class BrilliantWhatsAppBE
{
}
