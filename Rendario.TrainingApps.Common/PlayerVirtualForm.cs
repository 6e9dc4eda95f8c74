/*
 * Runs one exercise page of a chess trainer: it lays out a board, notation view, status labels and
 * a button panel, loads the task manager's active exercise, and either lets the user browse it
 * (theory mode) or hands it to an XMLPlayer that plays it out. Control moves in an event loop: the
 * player raises AskUser and UICommand, the form unlocks the board or shows feedback, the user's
 * move goes back through board_MoveMade into ProvideInfo, and the player is resumed with Continue
 * after an animation, a blink or a one-shot timer delay. A second timer counts seconds, and at
 * task end the score, penalty and time are saved; test mode then sums the results over the test
 * subset and closes the page. A separate Nota instance built from the same exercise serves
 * notation browsing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Utility;
using Rendario.Controls;
using Rendario.Chess.CADB;
using Rendario.TrainingApps.Player;
using Rendario.Chess.Gamer;

//
// Виртуальная форма - страница для запуска процесса проигрывания упражнения
//
namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Содержит всю логику работы программы
	/// </summary>
	public class PlayerVirtualForm : VirtualForm
	{
		#region WinForms Designer Controls

		/// <summary>
		/// Shows the localized status text; the matching InfoText value is kept in infoText so
		/// OnLanguageChanged can translate it again.
		/// </summary>
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Label timeLabel;
		private System.Windows.Forms.Label scoreLabel;
		private System.Windows.Forms.Label timeStaticLabel;
		private System.Windows.Forms.Label scoreStaticLabel;
		/// <summary>
		/// Full notation control, shown for Medium and Small board sizes; for Large, SetMode hides
		/// it and the one-line notationLabel is used instead.
		/// </summary>
		private Rendario.Controls.Notation notation;
		private System.Windows.Forms.Label notationLabel;

		/// <summary>
		/// Holds the menu and navigation buttons; SetMode moves and resizes it for each board size.
		/// </summary>
		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button menuButton;
		private Rendario.Controls.ImageButton navigatorButton;
		private Rendario.Controls.ImageButton prevButton;
		private Rendario.Controls.ImageButton nextButton;
		private Rendario.Controls.ImageButton notationButton;
		private Rendario.Controls.ImageButton advancedButton;
		private Rendario.Controls.ImageButton prevMoveButton;
		private Rendario.Controls.ImageButton nextMoveButton;
		private Rendario.Controls.ImageButton curMoveButton;

		#endregion

		/// <summary>
		/// Created anew in each GetCustomMenuItems call and wired to the same handlers as the panel
		/// buttons.
		/// </summary>
		private System.Windows.Forms.MenuItem miNavigator;
		private System.Windows.Forms.MenuItem miAdvanced;
		private System.Windows.Forms.MenuItem miNotation;
		private System.Windows.Forms.MenuItem miSeparator1;
		private System.Windows.Forms.MenuItem miPrev;
		private System.Windows.Forms.MenuItem miNext;
		private System.Windows.Forms.MenuItem miSeparator2;
		private System.Windows.Forms.MenuItem miPrevMove;
		private System.Windows.Forms.MenuItem miNextMove;
		private System.Windows.Forms.MenuItem miCurMove;

		/// <summary>
		/// Separate page that shows the whole notation; notationButton_Click copies the current
		/// counters into it before showing it.
		/// </summary>
		private NotationVirtualForm notationForm;

		/// <summary>
		/// One-shot delay: DelayAndContinue arms it, and timer_Tick disables it and resumes the
		/// player.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// Ticks once a second while an exercise is played and adds to exerciseTime; stopped in
		/// theory mode and at task end.
		/// </summary>
		private System.Windows.Forms.Timer exerciseTimer;
		/// <summary>
		/// Elapsed seconds of the current exercise, reset to 0 in Start and saved as a short in
		/// player_TaskEnd.
		/// </summary>
		private int exerciseTime;
		/// <summary>
		/// Шахматная доска
		/// </summary>
		private Rendario.Controls.Board board;

		/// <summary>
		/// Plays the exercise; its TaskEnd, AskUser and UICommand events drive the form, and it is
		/// resumed through Continue.
		/// </summary>
		private Rendario.TrainingApps.Player.XMLPlayer player;

		/// <summary>
		/// Nota instance built from the exercise in Start and moved by the notation and step
		/// buttons, so browsing changes the board without calling into the player.
		/// </summary>
		private Nota notationGamer;

		/// <summary>
		/// player.TaskStartCounter captured right after StartTask; in non-theory modes it is the
		/// position shown when the notation selects counter 0.
		/// </summary>
		private int startCounter;
		/// <summary>
		/// Holds recent moves for notationLabel: restarted with the side to move in Start, extended
		/// by user and animated moves, and its last move removed after a wrong answer.
		/// </summary>
		private NotationQueue notationQueue;
		/// <summary>
		/// Set by the Wrong command so that the next timer tick drops the rejected user move from
		/// the queue before the player continues.
		/// </summary>
		private bool errorRecover;

		/// <summary>
		/// Класс, отвечающий за базу данных
		/// </summary>
		private ContentManager contentManager;
		
		/// <summary>
		/// Хранить информацию о пользователе
		/// </summary>
		private AccountManager accountManager;

        /// <summary>
        /// Хранит информацию о текущей задаче
        /// </summary>
        private TaskManager taskManager;

        /// <summary>
        /// Last status shown in infoLabel, kept as a value so the text can be re-translated when
        /// the language changes.
        /// </summary>
        private InfoText infoText;
        private enum InfoText { Empty, Right, Wrong, WhiteToMove, BlackToMove, EndOfExercise }

		/// <summary>
		/// Хранит сторону, за которую играет пользователь
		/// </summary>
		private byte exercisePlayer;


		#region // Обработка опций

        /// <summary>
        /// Must be set before Start, OnShow or any button handler runs, since they read
        /// options.PlayerOptions without a null check.
        /// </summary>
        private Options options;
        /// <summary>
        /// The setter applies invert and highlight settings, stores the value, then relayouts;
        /// options is assigned before SetMode because SetMode's non-theory branch reads
        /// options.PlayerOptions.BoardSize.
        /// </summary>
        public Options Options
		{
			get { return options; }
			set 
			{
				// Uses exercisePlayer as it is now; before the first Start the constructor has set
				// White, so the board is not inverted then.
				board.InvertBoard = (exercisePlayer == PlayerColor.Black && value.PlayerOptions.InvertBoard);
                board.ShowHighlighted = value.PlayerOptions.ShowHighlighted;
                    
				options = value;
                SetMode(value.PlayerOptions.BoardSize, value.PlayerOptions.ShowWindowHeader);
			}
		}

		/// <summary>
		/// Places every control for one board size: Large loads the 30-pixel board images with a
		/// horizontal button strip below; Medium loads 24-pixel images with a narrow vertical strip
		/// at the right; Small loads 18-pixel images with a two-column panel. A hidden window
		/// header frees 27 pixels, which go to the notation height and the label positions.
		/// </summary>
		private void SetMode(BoardSize size, bool showHeader)
		{
			notation.Visible = (size != BoardSize.Large);
			notationLabel.Visible = (size == BoardSize.Large && taskManager.TaskMode != TaskMode.Theory);

			string mediaPath = Config.GetString("MediaPath");
			if (size == BoardSize.Large)
			{
                board.LoadBrd(mediaPath + @"Standard_30_brd.bmp");
                board.LoadPcs(mediaPath + @"Standard_30_pcs.bmp");
                
				board.Location = new Point(-1, 0);

				// The strip sits 54 pixels (30 + 24) above the host's bottom edge, spans the full
				// host width and is 28 pixels high.
				buttonsPanel.Location = new Point(0, Manager.Host.Bottom - 30 - 24);
				buttonsPanel.Size = new Size(Manager.Host.Width, 28);

				menuButton.Location = new Point(2, 2);
				menuButton.Size = new Size(49 + 2, 24);

				navigatorButton.Location = new Point(57, 2);
				prevButton.Location = new Point(85, 2);
				nextButton.Location = new Point(111, 2);
				notationButton.Location = new Point(139, 2);
				advancedButton.Location = new Point(165, 2);

				infoLabel.Location = new Point(0, board.Bottom - 1);
				infoLabel.Size = new Size(140, 14);
				timeStaticLabel.Location = new Point(143, board.Bottom - 2);
				scoreStaticLabel.Location = new Point(143, timeStaticLabel.Bottom);
				timeLabel.Location = new Point(183, board.Bottom - 2);
				scoreLabel.Location = new Point(183, timeLabel.Bottom);
			}
			else
			{
				if (size == BoardSize.Medium)
				{
                    board.LoadBrd(mediaPath + @"Standard_24_brd.bmp");
                    board.LoadPcs(mediaPath + @"Standard_24_pcs.bmp");
                    
					board.Location = new Point(2, 2);

					notation.Location = new Point(2, 199);
					// Example: header shown, exercise mode gives 52 + 15 = 67; a hidden header
					// adds 27 for 94, and theory mode adds 27 more, up to 121.
					int height = 52 + 15 + (showHeader ? 0 : 27) + (taskManager.TaskMode == TaskMode.Theory ? 27 : 0);
					notation.Size = new Size(236, height);

					buttonsPanel.Location = new Point(197, 2);
					buttonsPanel.Size = new Size(44, 196);

					menuButton.Location = new Point(0, 0);
					menuButton.Size = new Size(42, 18);
						
					navigatorButton.Location = new Point(9, 20);
					prevButton.Location = new Point(9, 48);
					nextButton.Location = new Point(9, 74);
					notationButton.Location = new Point(9, 102);
					advancedButton.Location = new Point(9, 128);
					prevMoveButton.Location = new Point(9, 156);
					nextMoveButton.Location = new Point(22, 156);
					curMoveButton.Location = new Point(9, 170);
				}
				else
				{
                    board.LoadBrd(mediaPath + @"Standard_18_brd.bmp");
                    board.LoadPcs(mediaPath + @"Standard_18_pcs.bmp");
                    
					board.Location = new Point(2, 2);

					notation.Location = new Point(2, 151);
					// Same rule as Medium with a taller base: 100 + 15 = 115, up to 169 with a
					// hidden header in theory mode.
					int height = 100 + 15 + (showHeader ? 0 : 27) + (taskManager.TaskMode == TaskMode.Theory ? 27 : 0);
					notation.Size = new Size(236, height);

					buttonsPanel.Location = new Point(155, 2);
					buttonsPanel.Size = new Size(84, 148);

					menuButton.Location = new Point(33, 0);
					menuButton.Size = new Size(49 + 2, 20);
						
					navigatorButton.Location = new Point(60, 22);
					notationButton.Location = new Point(60, 48);
					advancedButton.Location = new Point(60, 74);
					prevButton.Location = new Point(0, 54);
					nextButton.Location = new Point(0, 81);
					prevMoveButton.Location = new Point(0, 108);
					nextMoveButton.Location = new Point(13, 108);
					curMoveButton.Location = new Point(0, 122);
				}

				// Shared by Medium and Small: the info line sits at y 265 and the time and score
				// row at y 280, both 27 lower when the header is hidden, matching the extra
				// notation height.
				infoLabel.Location = new Point(0, 265 + (showHeader ? 0 : 27));
				infoLabel.Size = new Size(240, 14);
				timeStaticLabel.Location = new Point(0, 280 + (showHeader ? 0 : 27));
				timeLabel.Location = new Point(42, 280 + (showHeader ? 0 : 27));
				scoreStaticLabel.Location = new Point(105, 280 + (showHeader ? 0 : 27));
				scoreLabel.Location = new Point(147, 280 + (showHeader ? 0 : 27));
			}

			// Выбор элементов для текущего режима
            if (taskManager.TaskMode == TaskMode.Theory)
            {
                // Theory mode has no score, timer or live position, so the status labels are
                // hidden; curMoveButton_Click does nothing in theory mode anyway.
                notationLabel.Visible = false;
                timeLabel.Visible = false;
                timeStaticLabel.Visible = false;
                scoreLabel.Visible = false;
                scoreStaticLabel.Visible = false;
                infoLabel.Visible = false;
                curMoveButton.Enabled = false;
            }
            else
            {
                // Reads the stored options, not the size parameter; every caller passes options'
                // own BoardSize, so both agree.
                notationLabel.Visible = (options.PlayerOptions.BoardSize == BoardSize.Large);
                timeLabel.Visible = true;
                timeStaticLabel.Visible = true;
                scoreLabel.Visible = true;
                scoreStaticLabel.Visible = true;
                infoLabel.Visible = true;
                curMoveButton.Enabled = true;
            }
		}

		#endregion

		/// <summary>
		/// Конструктор класса PlayerVirtualForm
		/// </summary>
		public PlayerVirtualForm(VirtualFormManager manager, 
            ContentManager contentManager, AccountManager accountManager, TaskManager taskManager) : base(manager)
		{
            // начинаем инициализацию полей класса
            
            this.taskManager = taskManager;
            // Managers are stored before InitControls and Start use them; SetMode and
            // UpdateCaption read taskManager.
            this.contentManager = contentManager;
			this.accountManager = accountManager;

			InitControls();

			// Shows the standard start position, White to move, until Start loads an exercise.
			Nota pos = new Nota();
			pos.SetStartPosition();
			board.Position = pos;
			exercisePlayer = PlayerColor.White;

			// Player, timers and queue are created and subscribed once here; Start runs again for
			// every exercise change, so wiring events there would stack duplicate handlers.
			player = new XMLPlayer();
            player.TaskStart += new TaskStatusEventHandler(player_TaskStart);
			player.TaskEnd += new TaskStatusEventHandler(player_TaskEnd);
			player.AskUser += new EventHandler(player_AskUser);
			player.UICommand += new UIEventHandler(player_UICommand);

            timer = new Timer();
			timer.Tick += new EventHandler(timer_Tick);

            exerciseTimer = new Timer();
            exerciseTimer.Interval = 1000;
            exerciseTimer.Tick += new EventHandler(exerciseTimer_Tick);

            notationQueue = new NotationQueue(2);

			// notationForm is parented to this page so it belongs to it within the virtual form
			// manager.
			notationForm = new NotationVirtualForm(manager);
			notationForm.Parent = this;
		}

		#region Локализация

		/// <summary>
		/// Localizes chess text in the given position: piece letters go into the static
		/// Move.FigureSymbols, which affects all moves shown, and seven evaluation characters in
		/// short comments are replaced by localized phrases.
		/// </summary>
		private void TranslateChessData(Nota pos)
		{
			LocaleManager manager = Manager.LocaleManager;
			Move.FigureSymbols = manager["FIGURES"];
			// When the lookup returns the key text itself, the English piece letters are used.
			if (Move.FigureSymbols == "FIGURES")
				Move.FigureSymbols = "P N B R Q K";
			
			Hashtable table = new Hashtable();
			table.Add('\u009d', manager["WHITE_HAS_A_DECISIVE_ADVANTAGE"]);
			table.Add('\u00b0', manager["BLACK_HAS_A_DECISIVE_ADVANTAGE"]);
			table.Add('\u00b2', manager["WHITE_STANDS_SLIGHTLY_BETTER"]);
			table.Add('\u00b3', manager["BLACK_STANDS_SLIGHTLY_BETTER"]);
			table.Add('\u00b1', manager["WHITE_HAS_THE_UPPER_HAND"]);
			table.Add('\u00b5', manager["BLACK_HAS_THE_UPPER_HAND"]);
			table.Add('\u203a', manager["UNCLEAR"]);

			pos.TranslateShortComments(table);
		}

		#endregion

        #region Virtual функции

		/// <summary>
		/// Вызывается, когда загружается страница для запуска процесса проигрывания упражнения
		/// </summary>
		public void Start()
		{
			// Loads the exercise and sets up the page for the current mode; called when the page
			// opens and again after each previous/next step.
			Nota pos = taskManager.ReadActiveExercise();
			notationGamer = new Nota();
			notationGamer.InitFrom(pos);
			TranslateChessData(pos);

            UpdateCaption();

            // Side to move is taken from the new exercise before the invert option is applied to
            // the board.
            exercisePlayer = pos.Player;
            board.Markers = null;
            board.InvertBoard = (options.PlayerOptions.InvertBoard && exercisePlayer == PlayerColor.Black);
            if (taskManager.TaskMode == TaskMode.Theory)
            {
                // Large hides the notation control that theory browsing needs, so theory mode
                // falls back to Medium and saves the change.
                if (options.PlayerOptions.BoardSize == BoardSize.Large)
                {
                    options.PlayerOptions.BoardSize = BoardSize.Medium;
                    options.Save();
                }

                exerciseTimer.Enabled = false;
                notation.Gamer = pos;
                notation.MaxCounter = pos.MaxCounter;
                notation.SelectedCounter = 0;
                notation.ScrollToBegin();
                board.Position = notationGamer;
				board.Markers = null;
				// Scans counters 0 through MaxCounter and shows the markers of the first position
				// whose comment has any; if none has, the board stays without markers.
				for (int i = 0; i <= notationGamer.MaxCounter; i++)
				{
					string comment = notationGamer.GetMarkersComment(i);
					if (comment != null)
					{
						board.Markers = Marker.ParseString(comment);
						break;
					}
				}
				// The board stays locked in theory mode; the user only browses moves.
				board.Locked = true;
            }
            else 
            {
                // The queue is reset before StartTask so moves the player makes right away go into
                // a fresh line.
                notationQueue.Restart(pos.Player);
				SetNotationText(notationQueue.AsString);

                player.Gamer = pos;
                player.StartTask();
                // Must be read after StartTask, which sets up the player's starting point.
                startCounter = player.TaskStartCounter;
                exerciseTimer.Enabled = true;

                // Score starts as "0/total", for example "0/5" when the exercise is worth 5
                // points.
                scoreLabel.Text = string.Format("0/{0}", player.TotalScore);
                exerciseTime = 0;
                timeLabel.Text = "00:00:00";

                notation.Gamer = pos;
                notation.SelectedCounter = 0;
            }
			
			notationForm.Notation.Gamer = pos;
			// Called after the theory branch may have changed BoardSize, so the layout uses the
			// final size.
			SetMode(options.PlayerOptions.BoardSize, options.PlayerOptions.ShowWindowHeader);

			// In test mode the user cannot step freely; player_TaskEnd re-enables Next once the
			// current test exercise is done.
			prevButton.Enabled = (taskManager.TaskMode != TaskMode.Test);
			nextButton.Enabled = (taskManager.TaskMode != TaskMode.Test);
		}

		/// <summary>
		/// Обработчик события изменения языка программы
		/// </summary>
		protected override void OnLanguageChanged()
		{
			// Re-translates the caption, fixed labels and the current status from infoText; Empty
			// gives no text.
			base.OnLanguageChanged();

            UpdateCaption();

			LocaleManager manager = Manager.LocaleManager;
			menuButton.Text = manager["MENU"];
			timeStaticLabel.Text = manager["TIME"] + ':';
			scoreStaticLabel.Text = manager["SCORE"] + ':';

			string text = null;
			switch (infoText)
			{
				case InfoText.Right:
					text = manager["RIGHT"] + '!';
					break;
				case InfoText.Wrong:
					text = manager["WRONG"] + '!';
					break;
				case InfoText.WhiteToMove:
					text = manager["WHITE_TO_MOVE"];
					break;
				case InfoText.BlackToMove:
					text = manager["BLACK_TO_MOVE"];
					break;
				case InfoText.EndOfExercise:
					text = manager["END_OF_EXERCISE"];
					break;
			}
			infoLabel.Text = text;
		}

		/// <summary>
		/// Генерирует нужные элементы меню
		/// </summary>
		/// <returns></returns>
		protected override MenuItem[] GetCustomMenuItems()
		{
			// Builds the page's custom menu; miPrev and miNext go through prevButton_Click and
			// nextButton_Click so that the shared handler gets the matching button as sender.
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			miNavigator = new MenuItem();
			miAdvanced = new MenuItem();
			miNotation = new MenuItem();
			miSeparator1 = new MenuItem();
			miPrev = new MenuItem();
			miNext = new MenuItem();
			miSeparator2 = new MenuItem();
			miPrevMove = new MenuItem();
			miNextMove = new MenuItem();
			miCurMove = new MenuItem();

			miNavigator.Click += new EventHandler(navigatorButton_Click);
			miAdvanced.Click += new EventHandler(advancedButton_Click);
			miNotation.Click += new EventHandler(notationButton_Click);
			miPrev.Click += new EventHandler(prevButton_Click);
			miNext.Click += new EventHandler(nextButton_Click);
			miPrevMove.Click += new EventHandler(prevMoveButton_Click);
			miNextMove.Click += new EventHandler(nextMoveButton_Click);
			miCurMove.Click += new EventHandler(curMoveButton_Click);

			LocaleManager manager = Manager.LocaleManager;

			miNavigator.Text = manager["NAVIGATOR"];
			miAdvanced.Text = manager["ADVANCED"];
			miNotation.Text = manager["NOTATION"];
			// A "-" text marks these items as separators.
			miSeparator1.Text = "-";
			miPrev.Text = manager["PREV"];
			miNext.Text = manager["NEXT"];
			miSeparator2.Text = "-";
			miPrevMove.Text = manager["PREVMOVE"];
			miNextMove.Text = manager["NEXTMOVE"];
			miCurMove.Text = manager["CURMOVE"];

			list.Add(miNavigator);
			list.Add(miAdvanced);
			list.Add(miNotation);
			list.Add(miSeparator1);
			list.Add(miPrev);
			list.Add(miNext);
			list.Add(miSeparator2);
			list.Add(miPrevMove);
			list.Add(miNextMove);
			list.Add(miCurMove);

			return (MenuItem[])list.ToArray(typeof(MenuItem));
		}

        #endregion

		#region Обработка событий контролов

		/// <summary>
		/// Загружает визуальные компоненты, инициализирует их.
		/// </summary>
		private void InitControls()
		{
			// Builds all controls with the Large layout; SetMode later moves them for the chosen
			// size.
			string mediaPath = Config.GetString("MediaPath");

            // Locked until the player asks for a move through AskUser.
            board = new Board(mediaPath + "Standard_30_brd.bmp", mediaPath + "Standard_30_pcs.bmp");
			board.MoveMade += new MoveMadeEventHandler(board_MoveMade);
			board.MoveAnimated += new MoveMadeEventHandler(board_MoveAnimated);
			board.BlinkEnded += new EventHandler(board_BlinkEnded);
			board.Locked = true;
            
			Rectangle rect = Manager.Host.ClientRectangle;
			int x = -1;
			int y = 0;
			
			board.Location = new Point(x, y);
			
			timeStaticLabel = new Label();
			timeStaticLabel.Location = new Point(140, board.Bottom - 2);
			timeStaticLabel.Size = new Size(46, 13);
			timeStaticLabel.Text = "Time:";
			timeStaticLabel.ForeColor = Color.MediumBlue;

			scoreStaticLabel = new Label();
			scoreStaticLabel.Location = new Point(140, timeStaticLabel.Bottom);
			scoreStaticLabel.Size = new Size(43, 13);
			scoreStaticLabel.Text = "Score:";
			scoreStaticLabel.ForeColor = Color.MediumBlue;

			timeLabel = new Label();
			timeLabel.Location = new Point(191, board.Bottom - 2);
			timeLabel.Size = new Size(57, 13);
			timeLabel.Font = new Font("System", 8, FontStyle.Bold);
			timeLabel.TextAlign = ContentAlignment.TopRight;

			scoreLabel = new Label();
			scoreLabel.Location = new Point(191, timeLabel.Bottom);
			scoreLabel.Size = new Size(57, 13);
			scoreLabel.Font = new Font("System", 8, FontStyle.Bold);
			scoreLabel.TextAlign = ContentAlignment.TopRight;

			infoLabel = new Label();
			infoLabel.Location = new Point(0, board.Bottom - 1);
			infoLabel.Font = new Font("System", 8, FontStyle.Bold);
			infoLabel.Size = new Size(140, 14);
			infoLabel.TextAlign = ContentAlignment.TopCenter;
			infoLabel.ForeColor = Color.MediumBlue;
			infoText = InfoText.Empty;

			notationLabel = new Label();
			notationLabel.Location = new Point(0, infoLabel.Bottom - 2);
			notationLabel.Size = new Size(165, 22);

            ImageList images = new ImageList();
            // Button images come from the host form's resources; the buttons below take them by
            // position, so the order of the Add calls matters.
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(Manager.Host.GetType());
            images.Images.Add((Image)manager.GetObject("resource2"));
			images.Images.Add((Image)manager.GetObject("resource3"));
			images.Images.Add((Image)manager.GetObject("resource4"));
            images.Images.Add((Image)manager.GetObject("resource9"));
            images.Images.Add((Image)manager.GetObject("resource13"));
            images.Images.Add((Image)manager.GetObject("resource16"));
            images.ImageSize = new Size(16, 16);

			ImageList moveImages = new ImageList();
            moveImages.Images.Add((Image)manager.GetObject("resource14"));
            moveImages.Images.Add((Image)manager.GetObject("resource15"));
            moveImages.ImageSize = new Size(8, 8);

			buttonsPanel = new Panel();
			buttonsPanel.Location = new Point(206, 2);
			buttonsPanel.Size = new Size(34, 196);
			buttonsPanel.BackColor = Color.Khaki;
			AddControl(buttonsPanel);

			menuButton = new System.Windows.Forms.Button();
			// The menu button opens the manager's shared menu.
			menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size = new Size(51, 24);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);
			buttonsPanel.Controls.Add(menuButton);

			navigatorButton = new Rendario.Controls.ImageButton();
			navigatorButton.Location = new Point(0, 18);
			navigatorButton.Size = new Size(24, 24);
			navigatorButton.Click += new EventHandler(navigatorButton_Click);
            navigatorButton.Image = images.Images[0];
			buttonsPanel.Controls.Add(navigatorButton);

			prevButton = new Rendario.Controls.ImageButton();
			prevButton.Location = new Point(0, 46);
			prevButton.Size = new Size(24, 24);
			// Previous and next buttons go straight to the shared handler, which tells the
			// direction by comparing sender with prevButton.
			prevButton.Click += new EventHandler(prevnextButton_Click);
			prevButton.Image = images.Images[1];
			buttonsPanel.Controls.Add(prevButton);

			nextButton = new Rendario.Controls.ImageButton();
			nextButton.Location = new Point(0, 72);
			nextButton.Size = new Size(24, 24);
			nextButton.Click += new EventHandler(prevnextButton_Click);
			nextButton.Image = images.Images[2];
			buttonsPanel.Controls.Add(nextButton);

			notationButton = new Rendario.Controls.ImageButton();
			notationButton.Location = new Point(0, 100);
			notationButton.Size = new Size(24, 24);
			notationButton.Click += new EventHandler(notationButton_Click);
			notationButton.Image = images.Images[3];
			buttonsPanel.Controls.Add(notationButton);

			advancedButton = new Rendario.Controls.ImageButton();
			advancedButton.Location = new Point(0, 126);
			advancedButton.Size = new Size(24, 24);
			advancedButton.Click += new EventHandler(advancedButton_Click);
			advancedButton.Image = images.Images[4];
			buttonsPanel.Controls.Add(advancedButton);

			prevMoveButton = new ImageButton();
			prevMoveButton.Location = new Point(0, 154);
			prevMoveButton.Size = new Size(11, 12);
			prevMoveButton.Click += new EventHandler(prevMoveButton_Click);
			prevMoveButton.Image = moveImages.Images[0];
			buttonsPanel.Controls.Add(prevMoveButton);

			nextMoveButton = new ImageButton();
			nextMoveButton.Location = new Point(13, 154);
			nextMoveButton.Size = new Size(11, 12);
			nextMoveButton.Click += new EventHandler(nextMoveButton_Click);
			nextMoveButton.Image = moveImages.Images[1];
			buttonsPanel.Controls.Add(nextMoveButton);

			curMoveButton = new Rendario.Controls.ImageButton();
			curMoveButton.Location = new Point(0, 168);
			curMoveButton.Size = new Size(24, 24);
			curMoveButton.Click += new EventHandler(curMoveButton_Click);
			curMoveButton.Image = images.Images[5];
			buttonsPanel.Controls.Add(curMoveButton);

			notation = new Rendario.Controls.Notation();
			notation.Location = new Point(2, 199);
			notation.Size = new Size(236, 94);
			notation.BackColor = Color.Khaki;
			notation.Visible = false;
			// Selecting a move in the notation moves the board through Elements_SelectedChanged.
			notation.Elements.SelectedChanged += new EventHandler(Elements_SelectedChanged);
			AddControl(notation);

			AddControl(board);
			AddControl(timeStaticLabel);
			AddControl(scoreStaticLabel);
			AddControl(infoLabel);
			AddControl(timeLabel);
			AddControl(scoreLabel);
			AddControl(notationLabel);
		}

		#region обработка событий для шахматной доски

		/// <summary>
		/// Обработчик события, возникающего при осуществлении пользователем хода
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void board_MoveMade(object sender, MoveMadeEventArgs e)
		{
			// Locks the board so no second move can be made before the player has judged this one,
			// then queues the move and passes it to the player.
			board.Locked = true;
			notationQueue.AddMove(e.UserMove);

			SetNotationText(notationQueue.AsString);

			MoveInfo info = new MoveInfo(e.UserMove);
			player.ProvideInfo(info);
		}

        /// <summary>
		/// Обработчик события, возникающего после перемещения хода
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void board_MoveAnimated(object sender, MoveMadeEventArgs e)
        {
			// Runs when a player move sent through the AnimateMove command has finished animating:
			// the move is queued, the notation extended to the player's last counter, and the
			// player resumed.
			notationQueue.AddMove(e.UserMove);
			SetNotationText(notationQueue.AsString);

			notation.MaxCounter = player.LastCounter;
			notation.SelectedCounter = player.LastCounter;
			notation.Refresh();

			player.Continue();
        }

        /// <summary>
		/// Обработчик события, возникающего окончании мигания хода
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void board_BlinkEnded(object sender, EventArgs e)
        {
			// A ShowPrompt with a blink skips the timer delay, so the player is resumed here when
			// the blink ends.
			player.Continue();
        }

        #endregion

		/// <summary>
		/// Ends a delay from DelayAndContinue: clears the status, drops the rejected move after a
		/// Wrong, then resumes the player.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			infoLabel.Text = null;
			infoText = InfoText.Empty;

			if (errorRecover)
			{
				notationQueue.RemoveLastMove();
				SetNotationText(notationQueue.AsString);
				errorRecover = false;
			}

			// The timer is disabled before Continue; if the player arms a new delay during
			// Continue, disabling it afterwards would cancel that delay.
			timer.Enabled = false;
			player.Continue();
		}

		#region обработка событий плеера

		/// <summary>
		/// Обработчик события, возникающего при начале проигрывания задачи
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void player_TaskStart(object sender, TaskStatusEventArgs e)
		{

		}

		/// <summary>
		/// Обработчик события, возникающего при окончании проигрывания задачи
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void player_TaskEnd(object sender, TaskStatusEventArgs e)
		{
			// Stops the clock, shows the final score, and repaints the labels at once, before
			// saving and before a possible modal message box.
			exerciseTimer.Enabled = false;
			infoLabel.Text = Manager.LocaleManager["END_OF_EXERCISE"];
			infoText = InfoText.EndOfExercise;

			scoreLabel.Text = string.Format("{0}/{1}", player.Score, player.TotalScore);

			infoLabel.Refresh();
			scoreLabel.Refresh();
			notationLabel.Refresh();

			ExerciseStatus exerciseStatus = new ExerciseStatus();
            // Score, total, penalty and seconds are cast to short for the saved exercise status.
            exerciseStatus.Score = (short)player.Score;
            exerciseStatus.Total = (short)player.TotalScore;
			exerciseStatus.Penalty = (short)player.Penalty;
			exerciseStatus.Time = (short)exerciseTime;

            taskManager.SaveActiveExerciseStatus(exerciseStatus);

			Course course = contentManager.ActiveCourse;

			if (taskManager.TaskMode == TaskMode.Test)
			{
				if (taskManager.TestEnded())
				{
					TestInfo test = taskManager.TestInfo;
					int totalScore = 0;
					int totalAnswers = 0;

					// Суммируем результаты
					ExerciseStatus[] statuses = accountManager.ActiveUserStats.Statistics[contentManager.ActiveCourseIndex];
					// Sums the saved statuses of the test's exercises in the active course; the
					// current exercise was saved just above, so it is included.
					foreach (int idx in test.ExerciseSubset)
					{
						totalScore += statuses[idx].Score;
						totalAnswers += statuses[idx].Total;
					}

					// Whole percent, truncated: 7 points of 10 give 70, 2 of 3 give 66.
					int percent = (int)(100.0*totalScore / totalAnswers);

					LocaleManager manager = Manager.LocaleManager;

					string testType = null;
					if (test.ExercisesType == ExercisesType.New)
						testType = manager["NEW2"];
					else if (test.ExercisesType == ExercisesType.All)
						testType = manager["ALL"];
					else
						testType = manager["ERRONEOUS"];

					System.Text.StringBuilder builder = new System.Text.StringBuilder();
					builder.Append(test.ThemeName);
					builder.Append("\n\n");
					builder.Append(manager["EXERCISES2"] + ":\t" + test.ExerciseSubset.Length.ToString());
					builder.Append('\n');
					builder.Append(manager["TEST_TYPE"] + ":\t" + testType);
					builder.Append('\n');
					builder.Append(manager["SUCCESS2"] + ":\t" + percent.ToString() + '%');
					
					MessageBox.Show(builder.ToString(), manager["TEST_RESULTS"]);
					
					// After the results box the test page closes.
					this.Close();
				}
				else
				{
					// More test exercises remain, so Next is enabled to move on.
					nextButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Обработчик события, возникающего, когда плеер требует ввода хода от пользователя
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void player_AskUser(object sender, EventArgs e)
		{
			// Only a move request unlocks the board; the prompt follows the side to move in the
			// displayed position.
			if (e is MoveEventArgs)
			{
				board.Locked = false;

				if (board.Position.Player == PlayerColor.White)
				{
					infoLabel.Text = Manager.LocaleManager["WHITE_TO_MOVE"];
					infoText = InfoText.WhiteToMove;
				}
				else
				{
					infoLabel.Text = Manager.LocaleManager["BLACK_TO_MOVE"];
					infoText = InfoText.BlackToMove;
				}
			}
		}

		/// <summary>
		/// Обработчик специальных команд от плеера
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void player_UICommand(object sender, UIEventArgs e)
		{
			// Carries out the player's display commands; Wrong, Right, ShowPrompt and
			// ShowRightAnswer resume the player through the timer, AnimateMove through
			// board_MoveAnimated, and a blink through board_BlinkEnded.
			switch (e.Command)
			{
				case UICommands.BoardRedraw:
				{
					// The player sends a Rules instance, which becomes the displayed position.
					board.Position = (Rules)e.Data;
					break;
				}

				case UICommands.AnimateMove:
				{
					board.AnimateMove((Move)e.Data);
					break;
				}

				case UICommands.Wrong:
				{
					infoLabel.Text = Manager.LocaleManager["WRONG"] + '!';
					infoText = InfoText.Wrong;
					// After one second timer_Tick removes the rejected move from the queue and
					// continues.
					errorRecover = true;
					DelayAndContinue(1000);
					break;
				}

				case UICommands.Right:
				{
					infoLabel.Text = Manager.LocaleManager["RIGHT"] + '!';
					infoText = InfoText.Right;

					// The accepted move becomes the newest entry and the selected one in the
					// notation.
					notation.MaxCounter = player.LastCounter;
					notation.SelectedCounter = player.LastCounter;
					notation.Refresh();

					DelayAndContinue(1000);
					break;
				}

				case UICommands.HidePrompts:
				{
					board.Markers = null;
					break;
				}

				case UICommands.ShowPrompt:
				{
					Prompt prompt = (Prompt)e.Data;
					bool blinkStarted = false;
					// Items without data are skipped; when several items carry markers, the last
					// set replaces the earlier ones on the board.
					foreach (PromptItem item in prompt.items)
					{
						if (item.data == null)
							continue;

						switch (item.kind)
						{
							case Player.Tags.PromptItemKinds.Blink:
							{
								board.BlinkCell((byte)item.data);
								blinkStarted = true;
								break;
							}

							case Player.Tags.PromptItemKinds.Markers:
							{
								Marker [] markers = Marker.ParseString((string)item.data);

								foreach (Marker marker in markers)
								{
									// Prompt markers are recoloured: lines become green arrows,
									// red cells turn orange and green cells turn red; the else-if
									// keeps it to one change per cell, so a green cell ends red,
									// not orange.
									if (marker is LineMarker)
									{
										marker.Clr = MarkerColor.Green;
										((LineMarker)marker).SubType = LineMarkerType.Arrow;
									}
									else if (marker is CellMarker)
									{
										CellMarker cell = (CellMarker)marker;
										if (cell.Clr == MarkerColor.Red)
											cell.Clr = MarkerColor.Orange;
										else if (cell.Clr == MarkerColor.Green)
											cell.Clr = MarkerColor.Red;
									}
								}

								board.Markers = markers;
								break;
							}
						}
					}

                    // Without a blink there is no BlinkEnded event, so a short 100 ms delay
                    // resumes the player.
                    if (!blinkStarted) DelayAndContinue(100);
					break;
				}

				case UICommands.ShowRightAnswer:
				{
					// Modal, so the player resumes only after the box is closed.
					MessageBox.Show("Right answer : " + (string)e.Data, "Answer");
					DelayAndContinue(100);
					break;
				}
			}
		}

		#endregion
		#region прочие функции

		/// <summary>
		/// Only arms the one-shot timer; the player is resumed in timer_Tick once msec milliseconds
		/// have passed.
		/// </summary>
		private void DelayAndContinue(int msec)
		{
			timer.Interval = msec;
			timer.Enabled = true;
		}

        private void UpdateCaption()
        {
            
            string str = null;
            if (taskManager.TaskMode == TaskMode.Theory)
                str = Manager.LocaleManager["EXAMPLE"];
            else
                str = Manager.LocaleManager["EXERCISE"];

            // Test mode shows the place in the test, for example "Exercise 3/10" for index 2 of
            // 10; other modes show the 1-based exercise number.
            if (taskManager.TaskMode == TaskMode.Test)
                Caption = string.Format("{2} {0}/{1}", taskManager.ActiveExerciseIndex + 1, taskManager.TestInfo.Length, str);
            else
                Caption = string.Format("{1} {0}", taskManager.ActiveExercise + 1, str);

        }
		/// <summary>
		/// Показывает форму
		/// </summary>
		protected override void OnShow()
		{
			// Reapplies the notation visibility rule from SetMode without reloading board images.
			base.OnShow();
			UpdateCaption();

            notation.Visible = (options.PlayerOptions.BoardSize != BoardSize.Large);
            notationLabel.Visible = (options.PlayerOptions.BoardSize == BoardSize.Large && taskManager.TaskMode != TaskMode.Theory);
		}

		#endregion

		private void exerciseTimer_Tick(object sender, EventArgs e)
		{
			exerciseTime++;
			// Shows the running time formatted from the seconds count; Start sets "00:00:00"
			// directly.
			timeLabel.Text = Utility.Utils.SecondsToString(exerciseTime);
		}

		private void SetNotationText(string str)
		{
			// Text of 23 characters or more is cut to its first 20 plus "...", so a 30-character
			// line becomes 23; 22 characters stay whole.
			if (str.Length >= 23)
				str = str.Substring(0, 20) + "...";

			notationLabel.Text = str;
		}

		#endregion

		#region Virtual события для меню

		/// <summary>
		/// The navigator button closes this page.
		/// </summary>
		private void navigatorButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void prevButton_Click(object sender, EventArgs e)
		{
			prevnextButton_Click(prevButton, e);
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			prevnextButton_Click(nextButton, e);
		}

		private void prevnextButton_Click(object sender, EventArgs e)
		{
			// In test mode Next stays disabled until the newly loaded exercise ends.
			if (taskManager.TaskMode == TaskMode.Test)
				nextButton.Enabled = false;

			TreeNode oldNode = taskManager.ActiveNode;

			// The cast holds because menu items go through prevButton_Click and nextButton_Click,
			// which pass the buttons themselves.
			if ((ImageButton)sender == prevButton)
				taskManager.PrevExercise();
			else
				taskManager.NextExercise();

			TreeNode newNode = taskManager.ActiveNode;

            // Outside test mode, reaching an exercise in another tree node shows that node's name
            // as a theme change.
            if (taskManager.TaskMode != TaskMode.Test && oldNode != newNode)
			{
				string str = null;
				if ((ImageButton)sender == prevButton)
					str = Manager.LocaleManager["PREV_THEME"];
				else
					str = Manager.LocaleManager["NEXT_THEME"];

				MessageBox.Show(newNode.Text, str);
			}

			// Reloads the page with the newly active exercise.
			Start();
		}

		private void notationButton_Click(object sender, EventArgs e)
		{
			// Exercise number is shown 1-based; the counters copied here open the full notation at
			// the same move.
			notationForm.ExerciseNumber = taskManager.ActiveExercise + 1;
			notationForm.Notation.MaxCounter = notation.MaxCounter;
			notationForm.Notation.SelectedCounter = notation.SelectedCounter;

			notationForm.Show();
		}

		private void advancedButton_Click(object sender, EventArgs e)
		{
			// Cycles the board size Large, Medium, Small and back to Large, relayouts, then saves
			// the choice.
			if (options.PlayerOptions.BoardSize == BoardSize.Large)
				options.PlayerOptions.BoardSize = BoardSize.Medium;
			else if (options.PlayerOptions.BoardSize == BoardSize.Medium)
				options.PlayerOptions.BoardSize = BoardSize.Small;
			else
				options.PlayerOptions.BoardSize = BoardSize.Large;

			SetMode(options.PlayerOptions.BoardSize, options.PlayerOptions.ShowWindowHeader);
			options.Save();
		}

		private void Elements_SelectedChanged(object sender, EventArgs e)
		{
			// Moves the board to the selected move; nothing happens when no element or a non-move
			// element is selected.
			Rendario.Controls.Element el = notation.Elements.SelectedElement;
			if (el == null) return;

			if (el is MoveElement)
			{
				int counter = ((MoveElement)el).Counter;

                if (taskManager.TaskMode == TaskMode.Theory)
				{				
					notationGamer.GoToPosition(counter, true);
					board.Position = notationGamer;
					string comment = notationGamer.GetMarkersComment(counter);
					// Each selected position shows its own markers from its comment.
					board.Markers = Marker.ParseString(comment);
				}
				else
				{
					// Counter 0 stands for the exercise's starting position, which is taken from
					// startCounter.
					if (counter == 0)
						notationGamer.GoToPosition(startCounter, false);
					else
						notationGamer.GoToPosition(counter, true);
					board.Position = notationGamer;

					// The board unlocks only at the live position: at counter 0 when the player
					// has no last move yet (LastCounter is -1), otherwise when the shown counter
					// equals the player's last counter.
					if (counter == 0)
						board.Locked = (player.LastCounter != -1);
					else
						board.Locked = (notationGamer.Counter != player.LastCounter);
				}
			}
		}

		/// <summary>
		/// Steps the browsing position one move back and selects it in the notation.
		/// </summary>
		private void prevMoveButton_Click(object sender, EventArgs e)
		{
            if (taskManager.TaskMode == TaskMode.Theory)
			{
				notationGamer.LnGotoPrev(true);
				notation.SelectedCounter = notationGamer.Counter;
			}
			else
			{
				notationGamer.LnGotoPrev(true);
				// Reaching counter 0 maps back to the exercise start at startCounter, shown in the
				// notation as selection 0.
				if (notationGamer.Counter == 0)
				{
					notationGamer.GoToPosition(startCounter, false);
					notation.SelectedCounter = 0;
				}
				else
					notation.SelectedCounter = notationGamer.Counter;
			}
		}

		/// <summary>
		/// Steps the browsing position one move forward and selects it.
		/// </summary>
		private void nextMoveButton_Click(object sender, EventArgs e)
		{
            if (taskManager.TaskMode == TaskMode.Theory)
			{
				notationGamer.LnGotoNext(true);
				notation.SelectedCounter = notationGamer.Counter;
			}
			else
			{
				// Does not go past the live position, and does nothing while the player has made
				// no move (LastCounter is -1).
				if (notation.SelectedCounter != 0 && notationGamer.Counter == player.LastCounter)
					return;

				if (player.LastCounter == -1)
					return;

				// From selection 0 the step goes to the exercise start at startCounter instead of
				// the next line move.
				if (notation.SelectedCounter == 0)
					notationGamer.GoToPosition(startCounter, true);
				else
					notationGamer.LnGotoNext(true);

				notation.SelectedCounter = notationGamer.Counter;
			}
		}

		/// <summary>
		/// Jumps the notation to the live position: the player's last counter, or 0 before any
		/// move.
		/// </summary>
		private void curMoveButton_Click(object sender, EventArgs e)
		{
            if (taskManager.TaskMode != TaskMode.Theory)
			{
				if (player.LastCounter == -1)
					notation.SelectedCounter = 0;
				else
					notation.SelectedCounter = player.LastCounter;
			}
		}

		#endregion
	}
}
