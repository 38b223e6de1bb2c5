/*
 * Keeps the live BattleShot objects under one lazily created game object and updates them every
 * frame while the battle is not paused. AddShot grows the array by one. Clean, called separately,
 * removes shots whose m_bIsEnded is set. After a pause, the first unpaused frame gives each shot
 * the current battle timer before updating it.
 */
using System;
using UnityEngine;

public class ShotContainer : MonoBehaviour
{
    public BattleShot[] m_BattleShotArray;
	private bool m_bIsInPause;

    /// <summary>
    /// Starts with an empty array so AddShot can resize it straight away.
    /// </summary>
    private ShotContainer()
    {
        m_BattleShotArray = new BattleShot[0];
    }

    private static ShotContainer _instance = null;
    public static ShotContainer Instance
    {
        get
        {
            // First access builds the object. When a camera named Main Camera exists, the object
            // is parented to it with unit scale.
            if (_instance == null)
            {
                GameObject obj = new GameObject();
                _instance = obj.AddComponent<ShotContainer>();
                obj.name = "ShotContainer";
               
                GameObject cam = GameObject.Find("Main Camera");
                if (cam != null )
                {
                    obj.transform.parent = cam.transform;
					obj.transform.localScale =Vector3.one ;
                }
            }
            return _instance;
        }
    }

    public void OnDestroy()
    {
        Destroy();
    }

    public void Destroy()
    {
        // After Destroy the array is null, and Update then skips both of its loops.
        if (m_BattleShotArray != null)
        {
            for (int i = 0; i < m_BattleShotArray.Length; ++i)
            {
                if (m_BattleShotArray[i] != null)
                {
                    m_BattleShotArray[i].Destroy();
                    m_BattleShotArray[i] = null;
                }
            }

            m_BattleShotArray = null;
        }
    }

    public void AddShot(BattleShot shot)
    {
        int nSize = m_BattleShotArray.Length;
        Array.Resize(ref m_BattleShotArray, nSize + 1);
        m_BattleShotArray[nSize] = shot;
		m_BattleShotArray[nSize].SetParent(gameObject);
    }

    public void Update()
    {
        BattleSingleton battleSing = BattleSingleton.Instance;
        if (!battleSing.m_bPause)
		{
            // Runs only on the first unpaused frame after a pause and passes the battle timer to
            // each shot's UpdateStartTime.
            if(m_bIsInPause) {
				m_bIsInPause = false;
				if(m_BattleShotArray != null) {
     	   			for (int i = 0; i < m_BattleShotArray.Length; ++i) {
						m_BattleShotArray[i].UpdateStartTime(battleSing.m_fTimer);
					}
				}	
			}
			
			if(m_BattleShotArray != null)
			{
	            for (int i = 0; i < m_BattleShotArray.Length; ++i)
	            {
	                m_BattleShotArray[i].Update();
	            }
			}
        } 
		else
		{
			m_bIsInPause = true;
        }        
    }

    public void Clean()
    {
        int i = 0;
        // Removes an ended shot by moving the last shot into its slot and shrinking the array, so
        // order is not kept. i is not advanced, so the moved shot is tested too: [A,B,C] with A
        // ended becomes [C,B], then C is checked.
        while (i < m_BattleShotArray.Length)
        {
            if (m_BattleShotArray[i].m_bIsEnded)
            {
                int nTotal = m_BattleShotArray.Length;

                m_BattleShotArray[i].Destroy();
                
                if (i < nTotal - 1)
                {
                    m_BattleShotArray[i] = m_BattleShotArray[nTotal - 1];
                }
                Array.Resize(ref m_BattleShotArray, nTotal - 1);
            }
            else
            {
                ++i;
            }
        }
    }
}
