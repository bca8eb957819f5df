/*
 * Shows silver and gold balances in two text meshes and, if the object also has a ButtonView,
 * raises OnClick when it is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Loto
{
    public class InfoBarView : MonoBehaviour
    {
        public event Action OnClick;

        [SerializeField] private TextMesh silverCoins_t;
        [SerializeField] private TextMesh goldCoins_t;

        void Awake()
        {
            var b = GetComponent<ButtonView>();
            // Without a ButtonView the bar only displays values, and nothing here raises OnClick.
            if (b != null)
            {
                b.Initialization(OnBarClick);
            }
        }

        public void PlayerUpdate(int silverBalance, int goldBalance)
        {
            silverCoins_t.text = silverBalance.ToString();
            goldCoins_t.text = goldBalance.ToString();
        }

        private void OnBarClick()
        {
            OnClick.SafeInvoke();
        }
    }
}
