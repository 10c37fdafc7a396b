/*
 * Defines the game's input actions on InControl's PlayerActionSet: actions for menus, combat,
 * movement and inventory, plus a two-axis Move built from the four direction actions.
 * CreateWithDefaultBindings builds a set with keyboard, mouse and controller defaults and
 * configures how rebinding listens for new bindings.
 */
using UnityEngine;
using InControl;


public class PlayerActions : PlayerActionSet
{
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerTwoAxisAction Move;
    public PlayerAction Confirm;
    public PlayerAction Cancel;
    public PlayerAction NextSlot;
    public PlayerAction PrevSlot;
    public PlayerAction UseItem;
    public PlayerAction NextRightMenu;
    public PlayerAction Attack_Spd;
    public PlayerAction Attack_Str;
    public PlayerAction Attack_Spec;
    public PlayerAction Run;
    public PlayerAction Pause;
    public PlayerAction Inventory;
    public PlayerAction GetTarget;
    public PlayerAction Roll;
    public bool isBind;


    /// <summary>
    /// Creates all eighteen actions plus Move, with no bindings; bindings are added afterwards.
    /// </summary>
    public PlayerActions ()
    {
        // Confirm
        Confirm = CreatePlayerAction ("Confirm");
        Cancel = CreatePlayerAction ("Cancel");
        NextSlot = CreatePlayerAction("NextSlot");
        PrevSlot = CreatePlayerAction("PrevSlot");
        UseItem = CreatePlayerAction("UseItem");
        NextRightMenu = CreatePlayerAction("NextRightMenu");
        Attack_Spd = CreatePlayerAction("Attack_Spd");
        Attack_Str = CreatePlayerAction("Attack_Str");
        Attack_Spec = CreatePlayerAction("Attack_Spec");
        Run = CreatePlayerAction ("Run");
        Pause = CreatePlayerAction ("Pause");
        Inventory = CreatePlayerAction ("Inventory");
        GetTarget = CreatePlayerAction ("GetTarget");
        Roll = CreatePlayerAction("Roll");
        // Movement
        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");
        // Move reads Left and Right as its x axis and Down and Up as its y axis, so W gives
        // positive y and A gives negative x.
        Move = CreateTwoAxisPlayerAction (Left, Right, Down, Up);
    }




    public static PlayerActions CreateWithDefaultBindings ()
    {
        var playerActions = new PlayerActions();

        // WASD and the left stick both feed the four direction actions, and through them Move.
        playerActions.Up
            .AddDefaultBinding( Key.W );
        playerActions.Right
            .AddDefaultBinding( Key.D );
        playerActions.Down
            .AddDefaultBinding( Key.S );
        playerActions.Left
            .AddDefaultBinding( Key.A );
        playerActions.Attack_Spd.AddDefaultBinding(Mouse.LeftButton);
        playerActions.Attack_Spd.AddDefaultBinding(InputControlType.Action3);
        playerActions.Attack_Str.AddDefaultBinding(Mouse.RightButton);
        playerActions.Attack_Str.AddDefaultBinding(InputControlType.Action2);
        playerActions.Attack_Spec.AddDefaultBinding(Mouse.MiddleButton);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.Action4);
        // Each attack action takes a mouse button, a face button and a shoulder button;
        // Attack_Spec takes both triggers.
        playerActions.Attack_Spd.AddDefaultBinding(InputControlType.LeftBumper);
        playerActions.Attack_Str.AddDefaultBinding(InputControlType.RightBumper);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.LeftTrigger);
        playerActions.Attack_Spec.AddDefaultBinding(InputControlType.RightTrigger);
        playerActions.Confirm.AddDefaultBinding( Key.E );
        // Some controls sit on two actions at once: Action1 on Confirm and Roll, Action2 on
        // Attack_Str and Cancel, and Escape on Cancel and Pause, so a single press makes both
        // actions report it.
        playerActions.Confirm.AddDefaultBinding( InputControlType.Action1 );
        playerActions.Roll.AddDefaultBinding(Key.Space);
        playerActions.Roll.AddDefaultBinding(InputControlType.Action1);
        playerActions.Cancel.AddDefaultBinding( Key.Escape );
        playerActions.Cancel.AddDefaultBinding( InputControlType.Action2 );
        playerActions.NextSlot.AddDefaultBinding( Key.RightArrow );
        playerActions.NextSlot.AddDefaultBinding( InputControlType.DPadRight );
        // The arrow keys and the D-pad left and right drive NextSlot and PrevSlot, which also move
        // the dialogue answer highlight.
        playerActions.PrevSlot.AddDefaultBinding( Key.LeftArrow );
        playerActions.PrevSlot.AddDefaultBinding( InputControlType.DPadLeft );
        playerActions.UseItem.AddDefaultBinding( InputControlType.DPadUp );
        // Z and D-pad down both step NextRightMenu, which DialogueSystem uses to move the answer
        // highlight forward.
        playerActions.NextRightMenu.AddDefaultBinding(Key.Z);
        playerActions.NextRightMenu.AddDefaultBinding(InputControlType.DPadDown);
        playerActions.Run.AddDefaultBinding( Key.LeftShift );
        playerActions.Run.AddDefaultBinding( InputControlType.LeftStickButton );
        playerActions.Pause.AddDefaultBinding( Key.Escape );
        playerActions.Pause.AddDefaultBinding( InputControlType.Start );
        playerActions.Pause.AddDefaultBinding( InputControlType.Options );
        playerActions.Inventory.AddDefaultBinding( Key.Tab );
        playerActions.Inventory.AddDefaultBinding( InputControlType.Back );
        playerActions.Inventory.AddDefaultBinding( InputControlType.TouchPadButton );
        playerActions.GetTarget.AddDefaultBinding( Key.F );
        playerActions.GetTarget.AddDefaultBinding( InputControlType.RightStickButton );
        playerActions.Left.AddDefaultBinding( InputControlType.LeftStickLeft );
        playerActions.Right.AddDefaultBinding( InputControlType.LeftStickRight );
        playerActions.Up.AddDefaultBinding( InputControlType.LeftStickUp );
        playerActions.Down.AddDefaultBinding( InputControlType.LeftStickDown );

        // These options govern rebinding at run time, not the defaults above: unknown controllers
        // are accepted and each action keeps at most four bindings.
        playerActions.ListenOptions.IncludeUnknownControllers = true;
        playerActions.ListenOptions.MaxAllowedBindings = 4;
        // A binding newly set on one action is removed from any other action that had it.
        playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;
        // Escape is rejected as a new binding and ends listening, so pressing it cancels a rebind;
        // any other binding found is accepted.
        playerActions.ListenOptions.OnBindingFound = (action, binding) => {
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };

        playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
        {
        };

        playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
        };
        return playerActions;
    }
}
