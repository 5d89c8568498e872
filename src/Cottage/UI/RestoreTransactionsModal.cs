/*
 * Shows the panel that IAP opens after a successful transaction restore, by activating it and
 * fading its canvas group from 0 to 1 over one second.
 */
using DG.Tweening;
using UnityEngine;

namespace Cottage.UI
{
    public class RestoreTransactionsModal : MonoBehaviour, IPurchaseExpansionModal
    {
        [SerializeField]
        CanvasGroup cg;

        void IPurchaseExpansionModal.ShowModal()
        {
            gameObject.SetActive(true);
            FadeInModal();
        }

        void FadeInModal()
        {
            cg.alpha = 0.0f;
            cg.DOFade(1.0f, 1.0f);
        }
    }
}
