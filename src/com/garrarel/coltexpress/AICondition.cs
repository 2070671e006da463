/*
 * Base for AI conditions, holding an integer weight fixed at construction.
 */
namespace com.garrarel.coltexpress
{
    public abstract class AICondition
    {
        public AICondition(int weight)
        {
            m_weight = weight;
        }
		int m_weight = 0;
		public int Weight => m_weight;
    }
}
