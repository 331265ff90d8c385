/*
 * Defines the game's named input actions and axes in the CInput system from an InputSettings
 * object. LoadInput clears the bindings and builds the full set from scratch, while ReloadInput
 * rebinds the same action names in place. Start applies Options.InputSettings through ReloadInput.
 * Axes are built from action names, so in both methods the keys an axis refers to are set before
 * its SetAxis call.
 */
using UnityEngine;

public class CInputSettings : Singleton<CInputSettings> {

    /// <summary>
    /// Start goes through ReloadInput, which changes bindings rather than creating them, so the
    /// action names it touches are the ones LoadInput defines.
    /// </summary>
    public void Start()
    {
        ReloadInput(Options.InputSettings);
    }

    public static void LoadInput(InputSettings settings)
    {
        // Clearing first means bindings from an earlier load do not carry over alongside the ones
        // set below.
        CInput.Clear();
        CInput.SetKey("EDITOR_Forward", settings.KEYS_FORWARD_MAP_EDITOR);
        CInput.SetKey("EDITOR_Backward", settings.KEYS_BACKWARD_MAP_EDITOR);
        CInput.SetKey("EDITOR_Left", settings.KEYS_LEFT_MAP_EDITOR);
        CInput.SetKey("EDITOR_Right", settings.KEYS_RIGHT_MAP_EDITOR);

        CInput.SetKey("EDITOR_Up", settings.KEYS_UP_MAP_EDITOR);
        CInput.SetKey("EDITOR_Down", settings.KEYS_DOWN_MAP_EDITOR);
        
        CInput.SetKey("EDITOR_Dash", settings.KEYS_DASH_MAP_EDITOR);
        
        CInput.SetKey("EDITOR_Position", settings.KEYS_POSITION_MAP_EDITOR);
        CInput.SetKey("EDITOR_Rotate", settings.KEYS_ROTATE_MAP_EDITOR);
        
        CInput.SetKey("EDITOR_Focus", settings.KEYS_FOCUS_MAP_EDITOR);
        CInput.SetKey("EDITOR_Clone", settings.KEYS_CLONE_MAP_EDITOR);
        CInput.SetKey("EDITOR_Delete", settings.KEYS_DELETE_MAP_EDITOR);
 
        // PauseMenu is the only action given two keys here: a fixed Escape plus the user's
        // KEYS_PAUSE_MENU value.
        CInput.SetKey("PauseMenu", "Escape", settings.KEYS_PAUSE_MENU);

        CInput.SetKey("Inventory", settings.KEYS_INVENTORY);
        CInput.SetKey("Crafting", settings.KEYS_CRAFTING);
        CInput.SetKey("Watch", settings.KEYS_WATCH);
        CInput.SetKey("Torch", settings.KEYS_TORCH);
        CInput.SetKey("Pickup", settings.KEYS_PICKUP);
        CInput.SetKey("DropItem", settings.KEYS_DROP);
        CInput.SetKey("UseItem", settings.KEYS_USE);
        CInput.SetKey("DragObject", settings.KEYS_DRAG);
        CInput.SetKey("RotateObject", settings.KEYS_ROTATE);
        CInput.SetKey("FreeHands", settings.KEYS_FREE_HANDS);
        
        CInput.SetKey("Forwards", settings.KEYS_FORWARD);
        CInput.SetKey("Backwards", settings.KEYS_BACKWARD);
        CInput.SetKey("Left", settings.KEYS_LEFT);
        CInput.SetKey("Right", settings.KEYS_RIGHT);
        CInput.SetKey("Jump", settings.KEYS_JUMP);
        CInput.SetKey("Sprint", settings.KEYS_SPRINT);
        CInput.SetKey("Crouch", settings.KEYS_CROUCH);
        // The four look directions are bound as ordinary keys from the KEYS_LOOK_* settings and
        // are combined into axes further down.
        CInput.SetKey("Mouse Left", settings.KEYS_LOOK_LEFT);
        CInput.SetKey("Mouse Right", settings.KEYS_LOOK_RIGHT);
        CInput.SetKey("Mouse Up", settings.KEYS_LOOK_UP);
        CInput.SetKey("Mouse Down", settings.KEYS_LOOK_DOWN);
        
        // The scroll keys use fixed mouse wheel inputs instead of a settings field, so
        // InputSettings cannot rebind them.
        CInput.SetKey("Scroll Wheel Up", "Mouse Wheel Up");
        CInput.SetKey("Scroll Wheel Down", "Mouse Wheel Down");

        // Each SetAxis names two actions defined above, and the order of the pair decides which
        // key drives the axis in which direction: Horizontal runs from Left to Right and Vertical
        // from Backwards to Forwards. Swapping a pair flips that axis.
        CInput.SetAxis("Mouse Scroll Wheel", "Scroll Wheel Up", "Scroll Wheel Down");
        CInput.SetAxis("Mouse forward", "Mouse Left", "Mouse Right");
        CInput.SetAxis("Mouse Y", "Mouse Down", "Mouse Up");

        CInput.SetAxis("Horizontal", "Left", "Right");
        CInput.SetAxis("Vertical", "Backwards", "Forwards");
        
        Debug.Log("Input:: Loaded from settings.");
    }

    /// <summary>
    /// Updates the keys that already exist without clearing, then defines the axes again. Scroll
    /// keys are left as they are, and PauseMenu keeps Escape as its fixed primary key.
    /// </summary>
    public static void ReloadInput(InputSettings settings)
    {
        // Each ChangeKey uses the same action name and settings field as the matching SetKey in
        // LoadInput, so an action added to one method needs the same entry in the other.
        CInput.ChangeKey("EDITOR_Forward", settings.KEYS_FORWARD_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Backward", settings.KEYS_BACKWARD_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Left", settings.KEYS_LEFT_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Right", settings.KEYS_RIGHT_MAP_EDITOR);

        CInput.ChangeKey("EDITOR_Up", settings.KEYS_UP_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Down", settings.KEYS_DOWN_MAP_EDITOR);
        
        CInput.ChangeKey("EDITOR_Dash", settings.KEYS_DASH_MAP_EDITOR);
        
        CInput.ChangeKey("EDITOR_Position", settings.KEYS_POSITION_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Rotate", settings.KEYS_ROTATE_MAP_EDITOR);
        
        CInput.ChangeKey("EDITOR_Focus", settings.KEYS_FOCUS_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Clone", settings.KEYS_CLONE_MAP_EDITOR);
        CInput.ChangeKey("EDITOR_Delete", settings.KEYS_DELETE_MAP_EDITOR);
 
        // PauseMenu goes through SetKey here rather than ChangeKey, so its pair of keys is written
        // exactly as in LoadInput.
        CInput.SetKey("PauseMenu", "Escape", settings.KEYS_PAUSE_MENU);

        CInput.ChangeKey("Inventory", settings.KEYS_INVENTORY);
        CInput.ChangeKey("Crafting", settings.KEYS_CRAFTING);
        CInput.ChangeKey("Watch", settings.KEYS_WATCH);
        CInput.ChangeKey("Torch", settings.KEYS_TORCH);
        CInput.ChangeKey("Pickup", settings.KEYS_PICKUP);
        CInput.ChangeKey("DropItem", settings.KEYS_DROP);
        CInput.ChangeKey("UseItem", settings.KEYS_USE);
        CInput.ChangeKey("DragObject", settings.KEYS_DRAG);
        CInput.ChangeKey("RotateObject", settings.KEYS_ROTATE);
        CInput.ChangeKey("FreeHands", settings.KEYS_FREE_HANDS);
        
        CInput.ChangeKey("Forwards", settings.KEYS_FORWARD);
        CInput.ChangeKey("Backwards", settings.KEYS_BACKWARD);
        CInput.ChangeKey("Left", settings.KEYS_LEFT);
        CInput.ChangeKey("Right", settings.KEYS_RIGHT);
        CInput.ChangeKey("Jump", settings.KEYS_JUMP);
        CInput.ChangeKey("Sprint", settings.KEYS_SPRINT);
        CInput.ChangeKey("Crouch", settings.KEYS_CROUCH);
        CInput.ChangeKey("Mouse Left", settings.KEYS_LOOK_LEFT);
        CInput.ChangeKey("Mouse Right", settings.KEYS_LOOK_RIGHT);
        CInput.ChangeKey("Mouse Up", settings.KEYS_LOOK_UP);
        CInput.ChangeKey("Mouse Down", settings.KEYS_LOOK_DOWN);

        // Mouse Scroll Wheel is not redefined here. The axes that are rebuilt refer to keys
        // changed just above.
        CInput.SetAxis("Mouse forward", "Mouse Left", "Mouse Right");
        CInput.SetAxis("Mouse Y", "Mouse Down", "Mouse Up");

        CInput.SetAxis("Horizontal", "Left", "Right");
        CInput.SetAxis("Vertical", "Backwards", "Forwards");
        
        Debug.Log("Input:: Reloaded from settings.");
    }
}
