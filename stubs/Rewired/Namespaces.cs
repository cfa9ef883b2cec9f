// Stand-in for Rewired's UI add-ons: the control mapper type the game names, and the input module that turns "UISubmit" into Submit and "UIHorizontal"/"UIVertical" into moving the selection.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : UnityEngine.MonoBehaviour { }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        float nextMove;

        void Update()
        {
            EventSystem es = EventSystem.current;
            Player p = ReInput.players.GetPlayer(0);
            if (es == null || !es.sendNavigationEvents) return;
            GameObject selected = es.currentSelectedGameObject;
            if (selected != null && p.GetButtonDown("UISubmit")) EventSystem.Send<ISubmitHandler>(selected, h => h.OnSubmit(new BaseEventData(es)));
            Vector2 move = new Vector2(p.GetAxis("UIHorizontal"), p.GetAxis("UIVertical"));
            Vector2 dir = Mathf.Abs(move.x) > Mathf.Abs(move.y) ? new Vector2(Mathf.Sign(move.x), 0) : new Vector2(0, Mathf.Sign(move.y));
            if (Mathf.Max(Mathf.Abs(move.x), Mathf.Abs(move.y)) < 0.6f) { nextMove = 0f; return; }
            if (Time.unscaledTime < nextMove || selected == null) return;
            nextMove = Time.unscaledTime + (nextMove == 0f ? 0.5f : 0.1f);
            // Automatic navigation, as Unity's Selectable.FindSelectable: the best of dot / distance² in that direction.
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in Object.FindObjectsOfType<Selectable>())
            {
                Vector3 v = s.transform.position - selected.transform.position;
                float dot = Vector2.Dot(dir, v);
                if (s.gameObject == selected || !s.isActiveAndEnabled || !s.interactable || dot <= 0f || dot / v.sqrMagnitude <= bestScore) continue;
                best = s;
                bestScore = dot / v.sqrMagnitude;
            }
            if (best != null) es.SetSelectedGameObject(best.gameObject);
        }
    }
}
