/*
 * Shows a coin amount and its price in two optional text fields, filling whichever of them is
 * assigned.
 */
using UnityEngine;

using Soldat;

public class BuyItem : MonoBehaviour {

    public SpriteText m_sCoinValue;
    public SpriteText m_sPriceValue;
    public UIActionBtn m_Btn;

    void Start()
    {
    }

    public void SetInfos(string sCoin, string sPrice)
    {
        if (m_sCoinValue != null)
        {
            m_sCoinValue.Text = sCoin;
        }
        if (m_sPriceValue != null)
        {
            m_sPriceValue.Text = sPrice;
        }
    }
}
