/*
 * Bookkeeping for a player whose checks are decided locally: it keeps the ticket numbers and, for
 * each ticket, how many cells are checked in each row. From these it finds a drawn number on the
 * tickets and counts completed rows. A check counts only when the CheckNumberFunction given to
 * Init accepts the number.
 */
using UnityEngine;
using Loto.Data;

namespace Loto
{
    public class LocalPlayer : Player
    {
        public delegate bool CheckNumberDelegate(int number);
        public CheckNumberDelegate CheckNumberFunction;

        protected int[] tickets;
        /// <summary>
        /// checkedNumbers[t][r] counts the checked cells in row r of ticket t, and the row is
        /// complete at Ticket.numsPerRow.
        /// </summary>
        int[][] checkedNumbers;

        public LocalPlayer()
        {

        }

        public virtual void Init(int[] tickets, CheckNumberDelegate checkNumberFunction)
        {
            CheckNumberFunction = checkNumberFunction;
            this.tickets = tickets;
            // A null tickets array gives zero counters instead of an exception.
            checkedNumbers = new int[tickets == null ? 0 : tickets.Length][];
            for (int i = 0; i < checkedNumbers.Length; ++i)
                checkedNumbers[i] = new int[Ticket.rows];
        }

        protected void addTicket(int ticketNr)
        {
            // Both arrays grow together, so ticket i keeps counter row i.
            ArrayExtension.PushBack(ref tickets, ticketNr);
            ArrayExtension.PushBack(ref checkedNumbers, new int[Ticket.rows]);
        }

        /// <summary>
        /// Returns one entry per ticket: the position of the first cell holding the number, or -1
        /// if the ticket lacks it.
        /// </summary>
        protected int[] findNumber(int number)
        {
            int[] index = new int[tickets.Length];
            for(int i = 0; i < tickets.Length; ++i)
            {
                index[i] = -1;
                int[] ticket = Ticket.values[tickets[i]];
                for(int j = 0; j < ticket.Length; ++j)
                {
                    if(ticket[j] == number)
                    {
                        index[i] = j;
                        break;
                    }
                }
            }
            return index;
        }

        protected bool isRowChecked(int row, int ticket)
        {
            return checkedNumbers[ticket][row] == Ticket.numsPerRow;
        }

        protected int checkedRows(int ticket)
        {
            int checkedRows = 0;
            for (int i = 0; i < checkedNumbers[ticket].Length; ++i)
                checkedRows += isRowChecked(i, ticket) ? 1 : 0;
            return checkedRows;
        }
        
        /// <summary>
        /// Callers must skip cells already checked, since only per-row counts are kept here. With
        /// no function set, or when the function rejects the number, nothing changes and the result
        /// is false.
        /// </summary>
        protected virtual bool tryCheckNumber(int numberIndex, int ticket, bool callRowEvent = true)
        {
            int number = Ticket.values[tickets[ticket]][numberIndex];
            if (CheckNumberFunction != null && CheckNumberFunction(number))
            {
                // For example, with numsPerRow 5, cell 12 is in row 2.
                int row = numberIndex / Ticket.numsPerRow;
                checkedNumbers[ticket][row]++;                
                CallOnNumberChecked(number, ticket);
                // The row event fires only when it is enabled and this check just filled the row.
                if (callRowEvent && checkedNumbers[ticket][row] == Ticket.numsPerRow)
                {
                    CallOnRowChecked(checkedRows(ticket), ticket);
                }                
                return true;
            }
            return false;
        }
    }
}
