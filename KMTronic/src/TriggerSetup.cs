/*
 * Holds one relay's rule: signal name, comparison direction and threshold.
 */
namespace KMTronic
{
    public class TriggerSetup
    {
        public TriggerSetup()
        {
        }
        public string triggerChannel;
        public bool operatationIsLessThan;
        public float compareTo;
    }
}
