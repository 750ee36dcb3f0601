/*
 * Lazily creates one shared T on the first read of singleton; the lock and second null check stop
 * racing threads from each constructing their own instance.
 */
using UnityEngine;

public class Singleton<T> where T : new()
{
    public static T singleton {
        get
        {
            if (s_singleton == null)
            {
                lock (s_objectLock)
                {
                    if (s_singleton == null)
                    {
                        s_singleton = new T();
                    }
                }
            }
            return s_singleton;
        }
    }

    protected Singleton() {
        
    }
    
    static T s_singleton = default(T);
    static object s_objectLock = new object();  
}
