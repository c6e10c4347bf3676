// Unity's Input System generates this class from the player's input actions, which this project does not hold.
public class PlayerInputDriver { }
