/*
 * Klondike rules on top of SolGame. It builds a KlondikeSolver and, when the game raises its
 * auto-play event, moves the selected card along a solver-suggested move if the click came soon
 * enough after the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using SolitaireEngine;

public class KlondikeSolGame : SolGame {
    public KlondikeSolGame () {
        this.solver = new KlondikeSolver (this);
        this.OnAutoPlayToFoundation += AutoPlayCard;
    }

    float lastTimeClicked = 0f;
    float maxTimeBetweenClick = 0.5f;
    bool doubleClickOn = true;
    void AutoPlayCard (SolStack stack) {
        // With the 0.5 s default, calls at 3.0 s and 3.3 s pass; turning double click off lets
        // every call pass.
        bool canDouble = Time.time - lastTimeClicked < maxTimeBetweenClick || !doubleClickOn;
        if (CardComponent.SelectedInstance != null && canDouble) {
            List <Move> moves = this.solver.FindMoves();
            int index = -1;
            for (int i = 0; i < stack.Count; i++) {
                if (stack[i].gameObject == CardComponent.SelectedInstance) {
                    index = i;
                    break;
                }
            }
            if (index >= 0) {
                Card card = stack [index];
                Move moveToMake = null;
                // Keeps the last matching move but stops at the first one to a foundation, so a
                // foundation move wins.
                foreach (Move move in moves) {
                    Card moveCard = move.fromStack [move.cardIndex];
                    if (card == moveCard) {
                        moveToMake = move;
                        if (move.toStack is Foundation) {
                            break;
                        }
                    }
                }
                if (moveToMake != null) {
                    MoveAndBuild (stack, index, moveToMake.toStack);
                }
            }
        }
        // Updated on every call, including calls that moved nothing.
        lastTimeClicked = Time.time;
    }

    public override void setClickVariables(float maxTime, bool canDoubleClick) {
        maxTimeBetweenClick = maxTime;
        doubleClickOn = canDoubleClick;
    }
}
