/*
 * Holds the current game state in a static property that only ChangeGameState can set. The switch
 * on the new state takes no further action for any listed case.
 */
using System;

public class GameStateHelper:Object
{
    public static GameState _GameState { get; private set; }
    public static void ChangeGameState(GameState gameState)
    {
        _GameState = gameState;
        switch (gameState)
        {
            case GameState.View:
            case GameState.Control:
                break;
            case GameState.Attack:
                break;
            case GameState.ViewAsBelong:
            case GameState.AttackReplay:
            case GameState.AttackView:
                break;
        }
    }
    
}
