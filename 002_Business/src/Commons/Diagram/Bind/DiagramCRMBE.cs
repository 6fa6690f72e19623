/*
 * Declares an empty class with only a parameterless constructor; DrawCRM creates one instance of
 * it as a field.
 */
using Data.VO.Commons.Diagram;

namespace Business.Commons.Diagram.Bind
{
    public class DiagramCRMBE
    {
        public DiagramCRMBE()
        {
        }
    }
}
