/*
 * Runs one lotto draw. bag holds the kegs in draw order and currentIndex points at the latest one
 * drawn. Each main-timer step draws the next keg: it is passed to every player, the keg drawn
 * historySize steps earlier is reported as missed, and the history view and speaker show the new
 * keg. The expected call order is InitViews once to subscribe to the timer, then Init for each
 * game, then StartGame. Timer completion raises OnGameFinished with the winners, and Abandon stops
 * and resets. Subclasses extend the virtual steps.
 */
using Loto.Data;
using Loto.Protocols;
using Loto.Utility;
using System.Linq;
using UnityEngine;

namespace Loto
{

    public class GameState : State
    {
        public delegate void OnGameFinishedDelegate(Player[] winners);
        public enum GameStage
        {
            BeforeStart,
            InProgress,
            Finished
        }

        /// <summary>
        /// Its steps drive the draws and its completion ends the game.
        /// </summary>
        protected  ITimer mainTimer;
        protected Player[] players;   
        protected HumanPlayer player; 
    
        protected HistoryView history;
        protected int[] bag;
        /// <summary>
        /// Index of the last drawn keg; StartGame sets it to -1 so the first step draws bag[0].
        /// </summary>
        protected int currentIndex;
        protected SpeakerView speaker;
        /// <summary>
        /// One slot per ticket row, allocated and cleared to null here but filled elsewhere.
        /// </summary>
        protected Player[] winners;

        /// <summary>
        /// Last timer step handled by gameStep, used to catch up after skipped steps.
        /// </summary>
        private int lastStep;

        public event OnGameFinishedDelegate OnGameFinished;

        public GameStage CurrentStage { get; protected set; }

        public static string StateName
        {
            get
            {
                return "GameState";
            }
        }

        public override string Name
        {
            get
            {
                return StateName;
            }
        }

        public Player[] Players { get { return players; } }
        public HumanPlayer Player { get { return player; } }

        public ITimer MainTimer{get { return mainTimer; } }


        /// <summary>
        /// Subscribes to the timer, so calling it again would add a second pair of handlers.
        /// </summary>
        public virtual void InitViews(ITimer timer, HistoryView  history, SpeakerView speaker)
        {

            this.speaker = speaker;
            this.history = history;

            history.Initialization(Ticket.historySize);
            
            mainTimer = timer;

            mainTimer.OnStep += MainTimer_OnStep;
            mainTimer.OnFinish += MainTimer_OnComplete;
        }

        public virtual void Init(int[] kegs,  Player[] players, HumanPlayer humanPlayer)
        {
            
            bag = kegs;
            this.players = players;
            player = humanPlayer;

            winners = new Player[Loto.Data.Ticket.rows];
            for (int i = 0; i < winners.Length; i++) winners[i] = null;

            CurrentStage = GameStage.BeforeStart;
        }

        protected virtual void MainTimer_OnComplete()
        {
            callOnGameFinished();
        }


        /// <summary>
        /// Destroys every player and clears the winners; closing the gate is animated over one
        /// timer step.
        /// </summary>
        public virtual void Abandon()
        {

            Debug.Log("ABANDON GAMEE");

            mainTimer.Stop();
         

            for (int i = 0; i < players.Length; i++)
            {
                players[i].Destroy();
            }


            winners = new Player[Loto.Data.Ticket.rows];
            for (int i = 0; i < winners.Length; i++) winners[i] = null;

            CurrentStage = GameStage.BeforeStart;

            history.CloseGate(mainTimer.StepDuration, iTween.EaseType.easeOutExpo);
        }

        /// <summary>
        /// Marks as missed each cell whose keg left the history window, meaning it was drawn at
        /// least historySize draws ago. For example, with historySize 5 and currentIndex 7, kegs at
        /// bag index 2 or lower are missed. A value not in bag gets index -1, so it counts as
        /// missed once currentIndex reaches historySize - 1.
        /// </summary>
        public virtual void AddPlayerTicket(int ticketNr)
        {

         

                GameProtocol.Ticket ticket = new GameProtocol.Ticket(ticketNr, 0, Ticket.values[ticketNr]);
                for (int i = 0; i < ticket.cells.Length; i++)
                {
                    int index = System.Array.IndexOf(bag, ticket.cells[i].value);
                    ticket.cells[i].isMissed = index <= currentIndex - Ticket.historySize;
                }
            
            player.AddTicket(ticket);
        }


        /// <summary>
        /// True only for kegs inside the current window, with bag index in (currentIndex -
        /// historySize, currentIndex]. For example, with historySize 5 and currentIndex 7, that
        /// means indices 3 to 7.
        /// </summary>
        public bool CheckNumber(int number)
        {
            int index = System.Array.IndexOf(bag, number);
            return (index >= 0 && index > currentIndex - Ticket.historySize && !(index > currentIndex ));
        }

        /// <summary>
        /// Same window, except that the missed booster removes the lower bound while still
        /// rejecting undrawn kegs.
        /// </summary>
        public bool CheckPlayerNumber(int number)
        {
            int index = System.Array.IndexOf(bag, number);
            return (index >= 0 && (index > currentIndex - Ticket.historySize || player.CheckMissedBooster) && !(index > currentIndex));
        }

        protected void MainTimer_OnStep(int step)
         {

            // If steps were skipped, every missing step is replayed in fast mode until lastStep
            // reaches the timer's current step; gameStep advances lastStep, which ends the loop.
            if(step - lastStep > 1)
            {
                while(lastStep < mainTimer.CurrentStep)
                {
                   gameStep(lastStep+1,  true);
                }
            }else
            {
                gameStep(step, false);
            }
         }

        protected virtual void gameStep(int step, bool fast = false)
        {
         
            lastStep = step;

            // currentIndex keeps growing past the end of bag; those steps do nothing.
            currentIndex++;

            Debug.LogFormat("Game step: {0}", currentIndex);


            if (currentIndex >= 0 && currentIndex < bag.Length)
            {

              
                    for (int j = 0; j < players.Length; j++)
                    {
                        players[j].NewNumber(bag[currentIndex]);
                        // The keg drawn historySize steps ago has just left the window.
                        if (currentIndex >= Ticket.historySize)
                        {
                            players[j].NumberMissed(bag[currentIndex - Ticket.historySize]);
                        }
                    }

                    // During catch-up the animation time is zero, except for the first keg.
                    history.ShowNextNumber(bag[currentIndex], fast && currentIndex > 0 ? 0 : mainTimer.StepDuration * 0.3f);

                    if (!fast)
                    speaker.AnnounceNewNumber(bag[currentIndex]);


                  
                

               

               
            }

        }

        protected virtual void announceStartGame()
        {
            speaker.AnnounceStartGame();
            history.OpenGate(mainTimer.StepDuration, iTween.EaseType.easeInExpo);
        }

        /// <summary>
        /// Stops the timer before announcing, then hands the winners array to listeners.
        /// </summary>
        protected virtual void callOnGameFinished()
        {

            SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.EndGame);

            CurrentStage = GameStage.Finished;

            mainTimer.Stop();

            speaker.AnnounceFinish(mainTimer.StepDuration);
            history.RemoveAllKegs(0.4f, 1.5f);

            if (OnGameFinished != null)
            {
                OnGameFinished(winners);
            }

        }

        public virtual void StartGame()
        {


            SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.StartGame);
            Debug.LogFormat(string.Join(", ", bag.Select(x => x.ToString()).ToArray()));
  
            CurrentStage = GameStage.InProgress;

            // Reset before Play so the first step draws bag[0].
            currentIndex = -1;

            announceStartGame();

            mainTimer.Play();

            lastStep = 0;
        }

        /// <summary>
        /// Does nothing unless the game is in progress and at least two kegs have been drawn.
        /// Otherwise it resyncs the timer and replays any missed steps quickly.
        /// </summary>
        public void SyncWithTimer()
        {
            if (CurrentStage != GameStage.InProgress || currentIndex < 1) return;

  
                mainTimer.SyncStep();

                while (lastStep < mainTimer.CurrentStep)
                {
                    gameStep(lastStep + 1, true);
                }
          
        }


        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);

        }


    }
}
