/*
 * Defines the serializable game data exchanged with the server: cells with a check state, tickets
 * made of cells, and condition reports. A ticket marks cells through Check, then TrySetPattern
 * records, by index, each pattern whose cells are all checked. A ConditionInfo built from that
 * ticket reports the latest recorded pattern together with all cells.
 */
using Loto.Utility;
using System;
using System.Linq;
using UnityEngine;
namespace Loto.Protocols
{
    #region Loto protocol
    public class GameProtocol
    {
        /// <summary>
        /// NotChecked is the only value that isChecked treats as unchecked.
        /// </summary>
        public enum CheckType : byte { Simple, Missed, Auto, NotChecked };

        #region Serializable info classes
        [Serializable]
        public class CellModel : SerializableBase<CellModel>
        {
            public int index;
            public int value;
            public int time;

            public CheckType checkType;
            public bool isMissed;

            public bool isChecked
            {
                get
                {
                    return checkType != CheckType.NotChecked;
                }
            }

            public CellModel(int value, int index)
            {
                this.value = value;
                this.index = index;

                this.isMissed = false;
                checkType = CheckType.NotChecked;
            }

            public bool Check(int time, CheckType type)
            {
                // && binds tighter than ||, so a check is refused when the type is NotChecked, or
                // when the cell is missed and the type is not Missed; an accepted check clears the
                // missed flag.
                if (type == CheckType.NotChecked || isMissed && type != CheckType.Missed)
                    return false;

                this.time = time;
                this.checkType = type;
                this.isMissed = false;
                Debug.LogFormat("Checked cell: value {0}, check type {1}, step {2}", this.value, 
                    checkType.ToString("G"), time);
                return true;
            }
            
        }

        [Serializable]
        public class Ticket : SerializableBase<Ticket>
        {
            // Ticket number
            public int ticketNr;

            //Ticket index
            public int indexTicket;

            // Cells
            public CellModel[] cells;

            // Patterns
            public int[] patterns;

            public Ticket(int ticketDataNr, int indexTicket, int[] values)
            {
                this.ticketNr = ticketDataNr;
                this.indexTicket = indexTicket;

                // Each cell keeps its position as its index, and pattern arrays refer to cells by
                // that index.
                cells = new CellModel[values.Length];
                for (int i = 0; i < values.Length; i++)
                    cells[i] = new CellModel(values[i], i);

                // Get empty patterns array as default option
                patterns = new int[0];
            }

            public CellModel FindCellWithNumber(int number)
            {
                // Returns null when no cell holds the number.
                return Array.Find(cells, (CellModel cell) => cell.value == number);
            }

            /// <summary>
            /// cellIndex must lie within cells.
            /// </summary>
            public bool Check(int cellIndex, int time, CheckType type)
            {
                return cells[cellIndex].Check(time, type);
            }

            public bool TrySetPattern(int[][] patterns)
            {
                // The parameter shadows the field, so this.patterns holds the pattern indexes
                // already recorded, extended through PushBack.
                int last = this.patterns.Length;

                // Check every pattern that wasn't found yet
                // And whose cells are all checked
                for(int i = 0; i < patterns.Length; i++)
                {
                    // A pattern is added only once: with {0} recorded and pattern 2 now fully
                    // checked, the field becomes {0, 2} and the method returns true.
                    if(Array.IndexOf(this.patterns, i) < 0 &&
                        ComparePattern(patterns[i]))
                    {
                        ArrayExtension.PushBack(ref this.patterns, i);
                    }
                }

                return this.patterns.Length != last;
            }

            /// <summary>
            /// Pattern entries are cell indexes; an empty pattern counts as matched.
            /// </summary>
            private bool ComparePattern(int[] pattern)
            {
                for (int i = 0; i < pattern.Length; i++)
                    if (!cells[pattern[i]].isChecked) return false;

                return true;
            }
        }

        /// <summary>
        /// Condition info sent from server to client via Photon
        /// </summary>
        [Serializable]
        public class ConditionInfo : SerializableBase<ConditionInfo>
        {
            /// <summary>
            /// Ticket data index.
            /// </summary>
            public int ticketNr;

            /// <summary>
            /// Index of condition that was reached
            /// </summary>
            public int index;

            /// <summary>
            /// Ticket index.
            /// </summary>
            public int indexTicket;

            /// <summary>
            /// Patterns indexes, where [last one] is index of reached pattern and 
            /// the rest is previous patterns.
            /// </summary>
            public int[] patterns;

            /// <summary>
            /// Cell checks by server.
            /// </summary>
            public CellModel[] checks;

            public ConditionInfo() { }

            public ConditionInfo(Ticket ticket)
            {
                // Copy all data
                ticketNr = ticket.ticketNr;
                // index is the position of the newest pattern, or -1 when none is recorded.
                index = ticket.patterns.Length - 1;
                indexTicket = ticket.indexTicket;
                // These arrays are shared with the ticket, not copied.
                patterns = ticket.patterns;
                checks = ticket.cells;
            }
        }
        #endregion
    }
    #endregion
}
