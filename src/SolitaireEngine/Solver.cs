/*
 * Lists candidate moves for the current layout. FindMoves clears the shared move list and gathers
 * the foundations, tableaus, wastes and talons. It lets subclass hooks run before and after with
 * those same lists, and records every open tableau card that can go to a foundation or to a
 * tableau. It returns the list itself, so the next call clears what the caller holds. Move records
 * one candidate and can print and compare it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SolitaireEngine
{
    public class Move
    {
        public SolStack fromStack;
        public int cardIndex;
        public SolStack toStack;

        public enum MoveType
        {
            Move,
            Deal,
            OpenTop,
        }
        public MoveType moveType;
        public void Print()
        {
            string c = "type:" + moveType;
            if (fromStack != null)
            {
                Utility.Log("from:");
                fromStack.CardsAt(cardIndex).Print();
                c += " >from: " + fromStack.id;
            }
            if (toStack != null)
            {
                Utility.Log("to:");
                toStack.Print();
                c += " >to: " + toStack.id;
            }

            Utility.Log(c);
        }

        public bool Equals(Move m)
        {
            // Stacks are compared by reference, so equal moves must name the very same stack
            // objects.
            return fromStack == m.fromStack && cardIndex == m.cardIndex && toStack == m.toStack && moveType == m.moveType;
        }
    }

    public class Solver
    {
        protected SolGame game;
        protected List<Move> moves;

        public Solver(SolGame g)
        {
            game = g;
            moves = new List<Move>();
        }

        protected T CanBuildAt<T>(SolStack from, int index, List<T> to)
        {
            // Returns the first target in list order whose build check accepts the cards from
            // index to the top, or default, which is null for class types, when none does.
            foreach (T t in to)
            {
                Stack cards = from.CardsAt(index);
                // The cast through object lets a generic T reach SolStack, so T must be a SolStack
                // type or the cast throws.
                if (game.CanBuild((SolStack)(object)t, cards, from))
                {
                    return t;
                }
            }
            return default(T);
        }
        public struct IntermediateSolverStacks
        {
            public List<Foundation> foundations;
            public List<Tableau> tableaus;
            public List<Tableau> tableaus2;
            public List<Waste> wastes;
            public List<Talon> talons;
        }
        protected delegate void SolverStep(IntermediateSolverStacks intermediateStacks);
        protected event SolverStep SolverStepBefore = null;
        protected event SolverStep SolverStepAfter = null;
        public List<Move> FindMoves()
        {
            moves.Clear();

            var foundations = game.FindStacks<Foundation>();
            var tableaus = game.FindStacks<Tableau>();
            // A second, separate list of the same tableaus, so a hook can change the build targets
            // apart from the sources.
            var tableaus2 = game.FindStacks<Tableau>();
            var wastes = game.FindStacks<Waste>();
            var talons = game.FindStacks<Talon>();
            var intermediateStacks = new IntermediateSolverStacks { foundations = foundations, tableaus = tableaus, tableaus2 = tableaus2, wastes = wastes, talons = talons };
            if (SolverStepBefore != null) SolverStepBefore(intermediateStacks);

            // move all tableau cards to foundations
            foreach (Tableau tableau in tableaus)
            {
                // Every index is tested, so a run starting deeper in a tableau is also a
                // candidate, as long as its first card is face up.
                for (int j = 0; j < tableau.Count; j++)
                {
                    Foundation f = CanBuildAt(tableau, j, foundations);
                    if (f != null && tableau.CardAt(j).open)
                        AddMoveToList(tableau, j, f);
                }
            }

            // move all tableau cards to other cards
            foreach (Tableau tableau in tableaus)
            {
                for (int j = 0; j < tableau.Count; j++)
                {
                    Tableau t = CanBuildAt(tableau, j, tableaus2);
                    if (t != null && tableau.CardAt(j).open)
                        AddMoveToList(tableau, j, t);
                }
            }
            if (SolverStepAfter != null) SolverStepAfter(intermediateStacks);
            return moves;
        }

        void Print()
        {
            foreach (Move m in moves)
                m.Print();
        }
        protected void AddMoveToList(SolStack fromStack, int cardIndex, SolStack toStack)
        {
            Move move = new Move();
            move.fromStack = fromStack;
            move.cardIndex = cardIndex;
            move.toStack = toStack;
            move.moveType = Move.MoveType.Move;
            moves.Add(move);
        }

    }
}
