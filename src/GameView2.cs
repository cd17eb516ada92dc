// The game's view: its prefab holds the GameControl2 and its parts.
public class GameView2 : View<GameView2>
{
}
