/*
 * Seeded pseudo-random helpers. RandomObj wraps System.Random with a reseedable seed and a count
 * of draws. RandomUtils exposes one shared static instance and a factory for child instances whose
 * seeds are derived from the shared seed and their creation order. Setting the static Seed reseeds
 * the shared instance, UnityRandom.Value and each tracked child that is still alive, so one seed
 * reproduces all of these sequences. Children are held by weak reference, and dead entries are
 * pruned during the next reseed.
 */
using Eppy;
using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class RandomUtils
    {
        public class RandomObj
        {
            /// <summary>
            /// The default seed is the current millisecond, from 0 to 999, so an unseeded instance
            /// has only 1000 possible sequences.
            /// </summary>
            private int m_seed = DateTime.Now.Millisecond;
            private Random m_random;
            /// <summary>
            /// Counts draws since the last reseed; NextFloat(max) counts once because it delegates
            /// to NextFloat(min, max).
            /// </summary>
            public int TimeCalled;

            public RandomObj()
            {
                m_random = new Random(m_seed);
                TimeCalled = 0;
            }

            public RandomObj( int seed )
            {
                m_seed = seed;
                m_random = new Random( m_seed );
                TimeCalled = 0;
            }

            public int Seed
            {
                get { return m_seed; }
                // Replacing the generator restarts both the sequence and the counter.
                set 
                { 
                    m_seed = value;
                    m_random = new Random(m_seed);
                    TimeCalled = 0;
                }
            }

            public int NextInt()
            {
                TimeCalled++;
                return m_random.Next();
            }

            public int NextInt(int max)
            {
                TimeCalled++;
                return m_random.Next(max);
            }

            /// <summary>
            /// The max is exclusive, so NextInt(0, 3) yields 0, 1 or 2.
            /// </summary>
            public int NextInt(int min, int max)
            {
                TimeCalled++;
                return m_random.Next(min, max);
            }

            public float NextFloat()
            {
                TimeCalled++;
                return (float)m_random.NextDouble();
            }

            public float NextFloat(float min, float max)
            {
                TimeCalled++;
                // The range is computed in double before scaling; for example, min 2, max 5 and a
                // sample of 0.5 give 3.5.
                double range = (double)max - min;
                var sample = range * m_random.NextDouble() + min;
                return (float)sample;
            }

            public float NextFloat(float max)
            {
                return NextFloat(0, max);
            }
        }

        private static RandomObj m_random = new RandomObj();
        /// <summary>
        /// Index of the next child; it also picks that child's seed through GetChildSeed.
        /// </summary>
        private static int m_randomObjCount = 0;
        private static List<Tuple<int, WeakReference>> m_instantiatedRandom = new List<Tuple<int, WeakReference>>();

        public static int TimeCalled
        {
            get { return m_random.TimeCalled; }
        }        

        public static int Seed
        {
            get { return m_random.Seed; }
            set 
            { 
                m_random.Seed = value;

                // UnityRandom takes the seed for index 101; with a base seed of 1000 that is 1000
                // + 102 * 12 = 2224.
                UnityRandom.Value.Seed = GetChildSeed(101);

                // propagate seed to instantiated random objects
                for( int i = m_instantiatedRandom.Count - 1; i >= 0; i-- )
                {
                    if( !m_instantiatedRandom[i].Item2.IsAlive )
                    {
                        m_instantiatedRandom.RemoveAt(i);
                    }
                    else
                    {
                        RandomObj rndObj = m_instantiatedRandom[i].Item2.Target as RandomObj;

                        // The target can be collected between the IsAlive check and this read, so
                        // null is checked again.
                        if( rndObj == null )
                        {
                            m_instantiatedRandom.RemoveAt(i);
                            continue;
                        }

                        rndObj.Seed = GetChildSeed(m_instantiatedRandom[i].Item1);
                    }
                }
            }
        }   
   
        /// <summary>
        /// For example, a base seed of 1000 gives child 0 the seed 1012 and child 1 the seed 1024.
        /// </summary>
        private static int GetChildSeed( int index )
        {
            return m_random.Seed + ((index + 1) * 12);    // a bit weird, but we hardly rely too much on our PRNG on our side, so just avoid overthinking
        }

        public static RandomObj CreateNewRandomObj( bool trackRndObj = true )
        {
            // The time-based seed from the constructor is overwritten at once, so a child's seed
            // depends only on the shared seed and its creation order.
            RandomObj res = new RandomObj();

            m_randomObjCount++;

            res.Seed = GetChildSeed(m_randomObjCount - 1);
        
            // An untracked child keeps its seed when Seed is set later.
            if( trackRndObj )
            {
                m_instantiatedRandom.Add( 
                        new Tuple<int,WeakReference>( 
                            m_randomObjCount-1, 
                            new WeakReference(res) 
                        ) 
                );
            }

            return res;
        }

        /// <summary>
        /// Does not reseed the shared generator or clear the tracked list, so the shared sequence
        /// continues and existing children keep their indices.
        /// </summary>
        public static void ResetObjCount()
        {
            m_randomObjCount = 0;
            m_random.TimeCalled = 0;
        }

        public static int NextInt()
        {
            return m_random.NextInt();
        }

        public static int NextInt( int max )
        {
            return m_random.NextInt( max );
        }

        public static int NextInt( int min, int max )
        {
            return m_random.NextInt(min, max);
        }

        public static float NextFloat()
        {
            return m_random.NextFloat();
        }

        public static float NextFloat(float min, float max)
        {
            return m_random.NextFloat(min, max);
        }

        public static float NextFloat( float max )
        {
            return m_random.NextFloat( max );
        }

        // Helper methods

        public static T GetRandom<T>( List<T> targets )
        {
            if( targets == null || targets.Count == 0 )
            {
                return default(T);
            }

            // Picks an index from 0 to Count - 1 with the shared generator, which advances its
            // TimeCalled.
            return targets[NextInt(0, targets.Count)];
        }

        /// <summary>
        /// Same as GetRandom, but draws from UnityRandom.Value, so the shared counter does not
        /// change.
        /// </summary>
        public static T GetRandomUnity<T>( List<T> targets )
        {
            if( targets == null || targets.Count == 0 )
            {
                return default(T);
            }

            return targets[UnityRandom.Value.NextInt(targets.Count)];
        }
    }
}
