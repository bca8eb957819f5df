/*
 * The local human's side of a game: for each ticket number it keeps a TicketView on screen and a
 * GameProtocol.Ticket model beside it, and turns cell taps and drawn numbers into checks on both.
 * Init, called after construction, builds the models and reuses, clones or destroys views so their
 * count matches the tickets, and AddTicket appends one more view and model later. Taps and
 * NewNumber both ask the base tryCheckNumber with its row event turned off. checkNumber then marks
 * the cell, records the check with the draw counter, and raises the row event only when the
 * model's TrySetPattern succeeds. Three booster states raise change events on each transition, and
 * Destroy unhooks events and keeps just the first view for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Loto.Data;
using Loto.Protocols;
using UnityEngine.UI.Extensions;
using ExitGames.Client.Photon;
using System.Linq;
using GameProtocol = Loto.Protocols.GameProtocol;

namespace Loto
{
    public class HumanPlayer : LocalPlayer
    {
        public event Action<bool> CheckMissedBoosterChanged;
        public event Action<bool> HighlightBoosterChanged;
        /// <summary>
        /// Handlers receive the old auto-check count first and the new count second.
        /// </summary>
        public event Action<int, int> AutoCheckBoosterChanged;

        TicketView[] ticketViews;

        bool checkMissedBooster = false;
        public bool CheckMissedBooster
        {
            get { return checkMissedBooster; }
            private set
            {
                // The event fires before the field is written, so a handler reading
                // CheckMissedBooster still sees the old value, and assigning the current value
                // raises nothing.
                if (checkMissedBooster != value)
                    CheckMissedBoosterChanged.SafeInvoke(value);
                checkMissedBooster = value;
            }
        }

        bool highlightBooster = false;
        public bool HighlightBooster
        {
            get { return highlightBooster; }
            private set
            {
                if (highlightBooster != value)
                    HighlightBoosterChanged.SafeInvoke(value);
                highlightBooster = value;
            }
        }

        int autoCheckNumber = 0;
        public int AutoCheckNumber
        {
            get { return autoCheckNumber; }
            private set
            {
                // Passes the old and new counts, so AddAutoCheck(3) on a count of 2 raises (2, 5).
                if (autoCheckNumber != value)
                    AutoCheckBoosterChanged.SafeInvoke(autoCheckNumber, value);
                autoCheckNumber = value;
            }
        }

        bool showEars;
        public bool ShowEars
        {
            get { return showEars; }
            set
            {
                showEars = value;
                // While scaled down, ears stay hidden; the stored flag is kept and the ScaleDown
                // setter applies it again as !scaleDown && showEars.
                if (!scaleDown)
                {
                    for (int i = 0; i < ticketViews.Length; ++i)
                        ticketViews[i].ShowingEars = showEars;
                }
            }
        }

        bool scaleDown = false;
        public bool ScaleDown
        {
            get { return scaleDown; }
            set
            {
                scaleDown = value;
                for (int i = 0; i < ticketViews.Length; ++i)
                {
                    ticketViews[i].ShowingEars = !scaleDown && showEars;
                    if (scaleDown)
                        ticketViews[i].gameObject.transform.localScale = new Vector3(1, 0.95f, 1);
                }
            }
        }


        /// <summary>
        /// Counts NewNumber calls since Init, and each check is recorded with this value.
        /// </summary>
        int time = 0;
        /// <summary>
        /// Per ticket, the cell highlighted for the previous number, or -1 if that ticket lacked
        /// it; null when no ticket had it.
        /// </summary>
        int[] lastHighlighted;

        GameProtocol.Ticket[] ticketModels;
        ScrollView ticketsScroll;
        NetworkComponent photonComponent;

        /// <summary>
        /// The given view becomes ticketViews[0], the template that newTicket clones for every
        /// further ticket. It is added to the scroll only when the scroll does not hold it yet,
        /// otherwise the scroll is just initialised.
        /// </summary>
        public HumanPlayer(TicketView ticket, AvatarView avatarView, ScrollView ticketsScroll, string name, 
            Sprite Avatar = null, NetworkComponent photonComponent = null, bool scaleDown = false, bool scrollAlreadyContainsTicket = true)
        {
            AvatarView = avatarView;
            AvatarView.Initialization(name, Avatar, true);            

            this.ticketsScroll = ticketsScroll;
            ticketViews = new TicketView[] { ticket };
            ticket.OnCellPressed += OnCellPressed;
            if (!scrollAlreadyContainsTicket)
                ticketsScroll.AddItem(ticket.gameObject.GetComponent<ScrollableComponent>());
            else
                ticketsScroll.Initialization();

            this.photonComponent = photonComponent;
            if (photonComponent != null)
            {
                photonComponent.OnDisconnectedFromPhotonEvent += PhotonComponent_OnDisconnectedFromPhotonEvent;
                photonComponent.OnJoinedRoomEvent += PhotonComponent_OnJoinedRoomEvent;
            }
            // Set through the property only after ticketViews exists, because the setter loops
            // over it.
            ScaleDown = scaleDown;
        }

        /// <summary>
        /// Needs Init first, since ticketModels is only created there; it sums checked cells over
        /// all tickets.
        /// </summary>
        public int GetCheckedCellsNumber()
        {
            int num = 0;
            for (int i = 0; i < ticketModels.Length; ++i)
                for (int j = 0; j < ticketModels[i].cells.Length; ++j)
                    num += ticketModels[i].cells[j].isChecked ? 1 : 0;
            return num;
        }

        void initTicketViews()
        {
            // Surplus views are destroyed before the resize drops them. For example, with 3 views
            // and 2 tickets, view 2 is destroyed and the array shrinks to 2.
            for (int i = tickets.Length; i < ticketViews.Length; ++i)
                UnityEngine.Object.Destroy(ticketViews[i].gameObject);

            Array.Resize(ref ticketViews, tickets.Length);

            for (int i = 0; i < tickets.Length; ++i)
            {
                // Growing the array leaves null slots, which are filled with clones of view 0;
                // views that already exist are re-initialised for their new ticket.
                if (ticketViews[i] == null)
                    ticketViews[i] = newTicket(tickets[i], i);
                else
                    ticketViews[i].Init(Ticket.values[tickets[i]], Ticket.valuesPosition[tickets[i]], i, !scaleDown && showEars, Ticket.rows);
            }

            // Re-initialised after the set of items has changed.
            ticketsScroll.Initialization();
        }

        public void Init(int[] tickets, CheckNumberDelegate checkNumberFunction, bool showEars)
        {
            base.Init(tickets, checkNumberFunction);
            // Written to the field rather than the property, because initTicketViews applies the
            // ear state to every view itself.
            this.showEars = showEars;            

            time = 0;
            this.tickets = tickets;
            ticketModels = new GameProtocol.Ticket[tickets.Length];

            // View 0 may have been deactivated by an earlier Destroy.
            ticketViews[0].gameObject.SetActive(true);

            // Without ears the gap shrinks to 0.05; with ears the gap is left as it is.
            if (!showEars)
                ticketsScroll.ItemsGap = 0.05f;

            initTicketViews();

            // Every model starts from the ticket's values, with its index matching the view at the
            // same position.
            for (int i = 0; i < tickets.Length; ++i)
                ticketModels[i] = new GameProtocol.Ticket(tickets[i], i, Ticket.values[tickets[i]]);
        }

        /// <summary>
        /// Clones ticketViews[0], so at least one view must exist; the clone gets the current ear
        /// and scale state, joins the scroll and reports taps here.
        /// </summary>
        private TicketView newTicket(int ticketNumber, int ticketIndex)
        {
            TicketView ticket = UnityEngine.GameObject.Instantiate(ticketViews[0]);
            ticket.Init(Ticket.values[ticketNumber], Ticket.valuesPosition[ticketNumber], ticketIndex, !scaleDown && showEars, Ticket.rows);
            if (scaleDown)
                ticket.gameObject.transform.localScale = new Vector3(1, 0.95f, 1);
            ticket.gameObject.name = string.Format("ticket_{0}", ticketIndex);
            ticketsScroll.AddItem(ticket.gameObject.GetComponent<ScrollableComponent>());
            ticket.OnCellPressed += OnCellPressed;
            return ticket;
        }

        public void AddTicket(GameProtocol.Ticket ticket)
        {
            // The model's index is the next ticket slot, and the base addTicket grows tickets and
            // the per-row counters together.
            ticket.indexTicket = tickets.Length;
            addTicket(ticket.ticketNr);
            TicketView ticketView = newTicket(ticket.ticketNr, ticketViews.Length);
            // Missed flags from the incoming model are copied onto the new view's cells.
            for (int i = 0; i < ticket.cells.Length; ++i)
                ticketView.Cells[i].IsMissed = ticket.cells[i].isMissed;
            ArrayExtension.PushBack(ref ticketViews, ticketView);
            ArrayExtension.PushBack(ref ticketModels, ticket);
        }

        private void PhotonComponent_OnJoinedRoomEvent()
        {
            // Connection changes are passed on both to the base event and to the avatar.
            CallOnConnectionChanged(true);
            AvatarView.ConnectionChanged(true);
        }

        private void PhotonComponent_OnDisconnectedFromPhotonEvent()
        {
            CallOnConnectionChanged(false);
            AvatarView.ConnectionChanged(false);
        }

        public void EnableHighlightBooster()
        {
            HighlightBooster = true;
        }

        /// <summary>
        /// Highlights the cells already missed; cells missed later are highlighted in NumberMissed
        /// while the booster stays on.
        /// </summary>
        public void EnableCheckMissedBooster()
        {
            CheckMissedBooster = true;
            for (int i = 0; i < ticketViews.Length; ++i)
                for (int j = 0; j < ticketViews[i].Cells.Length; ++j)
                    if (ticketViews[i].Cells[j].IsMissed)
                        ticketViews[i].Cells[j].MissedHighlighted = true;
        }
        
        public void AddAutoCheck(int num)
        {
            AutoCheckNumber += num;
        }

        /// <summary>
        /// Runs after a Missed-type check, so the booster is used up by one check.
        /// </summary>
        void disableCheckMissedBooster()
        {
            CheckMissedBooster = false;
            for (int i = 0; i < ticketViews.Length; ++i)
                for (int j = 0; j < ticketViews[i].Cells.Length; ++j)
                    if (ticketViews[i].Cells[j].IsMissed)
                        ticketViews[i].Cells[j].MissedHighlighted = false;
        }

        void OnCellPressed(TicketCellView cell, int ticketNum)
        {
            // Checked cells are ignored. The row event is off in tryCheckNumber, so a row is
            // reported only through checkNumber's pattern test.
            if (!ticketModels[ticketNum].cells[cell.Index].isChecked && tryCheckNumber(cell.Index, ticketNum, false))
            {
                var type = GameProtocol.CheckType.Simple;
                // A tap on a missed cell while the booster is on counts as a Missed check, which
                // turns the booster off.
                if (ticketModels[ticketNum].cells[cell.Index].isMissed && CheckMissedBooster)
                    type = GameProtocol.CheckType.Missed;
                checkNumber(ticketNum, cell.Index, type);
            }
                
        }

        public override void NewNumber(int number)
        {
            // Incremented before anything else, so checks made during this call carry the new draw
            // time.
            ++time;
            base.NewNumber(number);
            if (lastHighlighted != null)
                for (int i = 0; i < lastHighlighted.Length; ++i)
                {
                    // Clears the highlights left by the previous number before any new ones are
                    // set.
                    if (lastHighlighted[i] != -1)
                        ticketViews[i].Cells[lastHighlighted[i]].Highlighted = false;
                }
            if (AutoCheckNumber > 0 || HighlightBooster)
            {
                // Each ticket that holds the number is highlighted only while HighlightBooster is
                // on. Auto-check uses one charge per accepted check, so with 1 charge and the
                // number on two tickets, only the first ticket is checked.
                int[] index = findNumber(number);
                bool highlighted = false;
                for (int i = 0; i < index.Length; ++i)
                    if (index[i] != -1)
                    {
                        highlighted = true;
                        ticketViews[i].Cells[index[i]].Highlighted = HighlightBooster;
                        if (AutoCheckNumber > 0 && tryCheckNumber(index[i], i, false))
                        {
                            AutoCheckNumber--;
                            checkNumber(i, index[i], GameProtocol.CheckType.Auto);
                        }
                    }
                // Kept only if some ticket held the number, so the next call knows which cells to
                // clear.
                lastHighlighted = highlighted ? index : null;
            }
        }

        private void checkNumber(int ticket, int index, GameProtocol.CheckType type)
        {
            ticketViews[ticket].Cells[index].IsChecked = true;
            // The view and the model are updated together, and the model stores the draw time and
            // the check type.
            ticketModels[ticket].cells[index].Check(time, type);

            if (type == GameProtocol.CheckType.Missed)
                disableCheckMissedBooster();

            if (ticketModels[ticket].TrySetPattern(Pattern.values))
            {
                // On a new pattern, the row of the checked cell is animated. For example, with
                // numsPerRow 5 and index 7, row 1 spans cells 5 to 10; the row event then carries
                // the ticket's completed-row count.
                int row = index / Ticket.numsPerRow;
                ticketViews[ticket].AnimateChecks(row * Ticket.numsPerRow, (row + 1) * Ticket.numsPerRow);
                CallOnRowChecked(checkedRows(ticket), ticket);
            }
        }

        /// <summary>
        /// The highest completed-row count over all tickets, read from the base counters.
        /// </summary>
        public int MaximumRowsChecked()
        {
            int rows = 0;
            for (int i = 0; i < tickets.Length; ++i)
            {
                rows = Math.Max(rows, checkedRows(i));
            }
            return rows;
        }


        public GameProtocol.ConditionInfo GetMaximumConditionInfo()
        {
            int rows = 0;
            int index = -1;
            for(int i = 0; i < tickets.Length; ++i)
            {
                // The comparison is strict, so on a tie the earlier ticket is kept.
                if(checkedRows(i) > rows)
                {
                    rows = checkedRows(i);
                    index = i;
                }
            }
            return new GameProtocol.ConditionInfo(ticketModels[index]);
        }

        public GameProtocol.ConditionInfo GetConditionInfo(int ticket)
        {
            // Logs the serialized model before building its condition info.
            Debug.LogFormat("TRY GET CONDITION INFO : {0}", ticketModels[ticket].Serialize());
            return new GameProtocol.ConditionInfo(ticketModels[ticket]);
        }

        public override void NumberMissed(int number)
        {
            base.NumberMissed(number);
            int[] index = findNumber(number);
            for (int i = 0; i < index.Length; ++i)
            {
                // Only tickets that hold the number and have not checked it are marked missed, in
                // both the view and the model.
                if(index[i] != -1 && !ticketModels[i].cells[index[i]].isChecked)
                {
                    ticketViews[i].Cells[index[i]].IsMissed = true;
                    ticketModels[i].cells[index[i]].isMissed = true;
                    Debug.LogFormat("Missed number: {0}, ticket {1}", number, i);
                    // Highlighted at once if the missed-check booster is already on.
                    if (CheckMissedBooster)
                        ticketViews[i].Cells[index[i]].MissedHighlighted = true;
                }
            }
        }

        public override void Destroy()
        {
            Debug.Log("Destroy human player");
            AvatarView.Reset();
            AvatarView.gameObject.SetActive(false);
            // Clones are destroyed, while view 0 is kept inactive and unsubscribed for reuse.
            for (int i = 1; i < ticketViews.Length; ++i)
                GameObject.Destroy(ticketViews[i].gameObject);
            ticketViews[0].gameObject.SetActive(false);
            ticketViews[0].OnCellPressed -= OnCellPressed;
            if (photonComponent != null)
            {
                photonComponent.OnDisconnectedFromPhotonEvent -= PhotonComponent_OnDisconnectedFromPhotonEvent;
                photonComponent.OnJoinedRoomEvent -= PhotonComponent_OnJoinedRoomEvent;
            }
            // The scroll is emptied and left holding only view 0.
            ticketsScroll.Clear();
            ticketsScroll.AddItem(ticketViews[0].GetComponent<ScrollableComponent>());
            // With an empty array, later ShowEars and ScaleDown assignments touch no views.
            ticketViews = new TicketView[0];
        }
    }
}
