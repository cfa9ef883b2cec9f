/*
 * Lets the player pass through a portal only while moving in the portal's direction, and hands the
 * move itself to the Teleport component on a parent object. DoTeleport reads Player.Instance's
 * velocity and tests the matching axis against a 0.1 dead zone before calling TeleportPlayer with
 * this portal. GetPortalDirection gives the vector opposite the portal's facing, and IsVisible
 * reports whether its renderer is on screen.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
    public enum PortalDirection { UP, DOWN, LEFT, RIGHT };
    public PortalDirection portalDirection;
    public bool playerTeleportedToThisPortal = false;
    public LayerMask playerMask;

    [SerializeField]
    private Renderer portalRenderer;

    private Teleport teleport;

    private void Start()
    {
        // Looked up once here, so a DoTeleport call that comes before Start has no Teleport to
        // call.
        teleport = GetComponentInParent<Teleport>();
    }

    public bool DoTeleport()
    {
        Vector2 velocity = Player.Instance.GetVelocity();

        switch (portalDirection)
        {
            case PortalDirection.DOWN:
                // Only falling counts: velocity.y = -3 passes, while -0.05 or any upward speed
                // falls through and the method returns false.
                if (velocity.y < -0.1f)
                {
                    teleport.TeleportPlayer(this);
                    return true;
                }
                break;
            case PortalDirection.UP:
                if (velocity.y > 0.1f)
                {
                    teleport.TeleportPlayer(this);
                    return true;
                }
                break;
            case PortalDirection.LEFT:
                if (velocity.x < -0.1f)
                {
                    teleport.TeleportPlayer(this);
                    return true;
                }
                break;
            case PortalDirection.RIGHT:
                if (velocity.x > 0.1f)
                {
                    teleport.TeleportPlayer(this);
                    return true;
                }
                break;
            default:
                break;
        }

        return false;
    }

    public Vector3 GetPortalDirection()
    {
        switch (portalDirection)
        {
            // Each case maps to the opposite axis, so a DOWN portal gives Vector3.up.
            case PortalDirection.DOWN:
                return Vector3.up;
            case PortalDirection.UP:
                return Vector3.down;
            case PortalDirection.LEFT:
                return Vector3.right;
            case PortalDirection.RIGHT:
                return Vector3.left;
            default:
                return Vector3.zero;
        }
    }

    public bool IsVisible()
    {
        // With no renderer assigned, the portal counts as visible.
        if (portalRenderer == null)
        {
            return true;
        }
        else
        {
            return portalRenderer.isVisible;
        }
    }
}
