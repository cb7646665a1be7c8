/*
 * Lazily creates one shared T with new T() on the first read of Instance, then returns that same
 * object on every later read.
 */
using UnityEngine;
using System.Linq;
public class HelixSingleton<T> where T :new()
{
    private static T m_instance;
    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                T inst;
                inst = default(T);
                if(inst != null)
                m_instance = default(T);
                else
                m_instance = new T();
            }
            return HelixSingleton<T>.m_instance;
        }
    }
}
