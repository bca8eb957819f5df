/*
 * Runs a computer-controlled player that marks drawn numbers on its own tickets after a human-like
 * pause. Each drawn number is looked up on every ticket, and a coroutine is started for each hit
 * that waits a random time between minDelay and maxDelay before checking it. Init must run first,
 * or both delays stay zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Loto
{
    public class AIPlayer : LocalPlayer
    {
        private TicketView[] ticketViews;

        private float minDelay;
        private float maxDelay;

        public AIPlayer(string name, Sprite Avatar, AvatarView avatarView)
        {
            AvatarView = avatarView;
            AvatarView.Initialization(name, Avatar, false);
        }

        public void Init(int[] tickets, CheckNumberDelegate checkNumberFunction, float minDelay, float maxDelay)
        {
            base.Init(tickets, checkNumberFunction);

            this.minDelay = minDelay;
            this.maxDelay = maxDelay;

        }

        IEnumerator waitAndCheck(int numberIndex, int ticket, float time)
        {
            yield return new WaitForSeconds(time);

            tryCheckNumber(numberIndex, ticket, true);
        }

        public override void NewNumber(int number)
        {
            base.NewNumber(number);

            int[] numberIndexes = findNumber(number);

            for (int i = 0; i < numberIndexes.Length; i++)
            {
                // An entry of -1 means that ticket lacks the number; any other entry is the cell
                // index, passed on with the ticket position i.
                if (numberIndexes[i] > -1)
                {
                    Utility.CoroutineRunner.RunCoroutine(waitAndCheck(numberIndexes[i], i, Random.Range(minDelay, maxDelay)));
                }                
            }
        }
    }
}
