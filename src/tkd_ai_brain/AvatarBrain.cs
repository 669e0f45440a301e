using behavior;
using System.Collections.Generic;
using System.Collections;
using tkd;


namespace tkd_ai_brain
{
  /// <summary>
  /// Turns the current game state into one wanted move per frame by running a fixed behaviour tree
  /// and reading which action nodes fired.
  /// </summary>
  public class AvatarBrain
  {

    public enum WantAction
    {
      DoNothing,
      Forward,
      Backward,
      Block,
      BlockLow,
      BlockHigh,
      AttackHigh,
      AttackForwardHigh,
      AttackBackwardHigh,
      AttackLow,
      AttackForwardLow,
      AttackBackwardLow,
      TechHigh,
      TechLow,
    }
    private BrainConfig _config;
    private PseudoRandom _random;
    private Node<GameState> _root;
    TriggerHandler triggerHandler;

    /// <summary>
    /// A seed of zero is rejected outright; any other value seeds the brain's own generator.
    /// </summary>
    public AvatarBrain( BrainConfig config, uint seed = 932 )
    {

      if ( seed == 0 )
        throw new System.Exception( "Seed zero is not allowed" );

      _config = config;
      _random = new PseudoRandom( seed );
      triggerHandler = new TriggerHandler ();
      // The trigger handler is filled while the tree is built, so it must exist before
      // SetupBehaviorTree runs.
      _root = SetupBehaviorTree();
    }

    public void Reset()
    {
      _root.Reset();
    }

    //Setup Focus Behaviors
    private Node<GameState> SetupFocusBehavior ()
    {
      
      // The chain only runs when the opponent is within 2.0, is focus charging, and the react
      // chance passes; each later step runs only if the one before succeeded.
      SequenceSelector<GameState> viewSwitchSelector = new SequenceSelector<GameState> (false);

      //Evaluators
      OpponentInVicinity evalClose = new OpponentInVicinity (2.0f);
      IsOpponentFocusCharging evalAlert = new IsOpponentFocusCharging ();
      Node <GameState> evalAlertChance = PreChanceNode (_config.ChanceFocusReact, viewSwitchSelector, "Focus Avoid Chance");

      //Actions
      SetSafeSweetspotPoint setSafeSpot = new SetSafeSweetspotPoint (2.0f);

      //Behavior Tree Definition
      PrioritySelector<GameState> viewSwitchPrio = new PrioritySelector<GameState> (false);

      //Avoidance type choice
      SequenceSelector<GameState> viewSwitchAvoid = new SequenceSelector<GameState> (false);
      // Avoid branch: go for the corner point, close in until within 1.2, then clinch.
      MoveToPointIsInCorner evalGoDownCorner = new MoveToPointIsInCorner ();
      UntilSuccess<GameState> viewSwitchEvalCloseNode = new UntilSuccess<GameState> ();
      PrioritySelector<GameState> viewSwitchEvalCloseChoice = new PrioritySelector<GameState> (false); 
      OpponentInVicinity opponentIsClose = new OpponentInVicinity (1.2f);
      // Moving towards the opponent is inverted so that, while still out of range, the choice
      // fails and UntilSuccess keeps stepping in.
      Inverter<GameState> notCloseToEnemy = new Inverter<GameState> (new MoveTowardsAction ());
      SequenceSelector<GameState> viewSwitchSetups = new SequenceSelector<GameState> (false);
      ClinchAction viewSwitchClinch = new ClinchAction ();

      viewSwitchEvalCloseChoice.Add (opponentIsClose);
      viewSwitchEvalCloseChoice.Add (notCloseToEnemy);
      viewSwitchEvalCloseNode.Add (viewSwitchEvalCloseChoice);
      viewSwitchAvoid.Add (evalGoDownCorner);
      viewSwitchAvoid.Add (viewSwitchEvalCloseNode);
      viewSwitchAvoid.Add (viewSwitchClinch);

      //Counter type choice
      SequenceSelector<GameState> viewSwitchCounter = new SequenceSelector<GameState> (false);
      // The counter branch is entered by chance and, once entered, stays locked until the clinch
      // chain ends.
      Node <GameState> viewSwitchCounterChance = this.PreChanceNode (_config.ChanceFocusCounter, viewSwitchCounter, "Focus counter chance");
      UntilSuccess<GameState> viewSwitchEvalCloseNode2 = new UntilSuccess<GameState> ();
      PrioritySelector<GameState> viewSwitchEvalCloseChoice2 = new PrioritySelector<GameState> (false); 
      // The counter clinch closes in slightly tighter than the avoid branch, 1.1 against 1.2.
      OpponentInVicinity opponentIsClose2 = new OpponentInVicinity (1.1f);
      Inverter<GameState> notCloseToEnemy2 = new Inverter<GameState> (new MoveTowardsAction ());
      ClinchAction viewSwitchClinch2 = new ClinchAction ();

      viewSwitchEvalCloseChoice2.Add (opponentIsClose2);
      viewSwitchEvalCloseChoice2.Add (notCloseToEnemy2);
      viewSwitchEvalCloseNode2.Add (viewSwitchEvalCloseChoice2);
      viewSwitchCounter.Add (viewSwitchCounterChance);
      viewSwitchCounter.Add (viewSwitchEvalCloseNode2);
      viewSwitchCounter.Add (viewSwitchClinch2);

      //Multi Clinch
      SequenceSelector<GameState> viewSwitchGoAction = new SequenceSelector<GameState> (true);
      MoveToAction viewSwitchMove = new MoveToAction ();
      UntilSuccess<GameState> viewSwitchEvalRecoverNode = new UntilSuccess<GameState> ();
      IsOpponentRecovering viewSwitchIsRecovering = new IsOpponentRecovering ();

      viewSwitchEvalRecoverNode.Add (viewSwitchIsRecovering);
      viewSwitchGoAction.Add (viewSwitchMove);
      viewSwitchGoAction.Add (viewSwitchEvalRecoverNode);

      viewSwitchPrio.Add (viewSwitchAvoid);
      viewSwitchPrio.Add (viewSwitchCounter);
      viewSwitchPrio.Add (viewSwitchGoAction);

      //Sequence Selector Add
      viewSwitchSelector.Add (evalClose);
      viewSwitchSelector.Add (evalAlert);
      viewSwitchSelector.Add (evalAlertChance);
      viewSwitchSelector.Add (setSafeSpot);
      viewSwitchSelector.Add (viewSwitchPrio);
      // Runs last, only after the whole focus response has succeeded.
      viewSwitchSelector.Add (new LowerFakeAttackChance ());

      return viewSwitchSelector;
    }

    private Node<GameState> SetupDefendBehavior ()
    {
      // behaviors nodes
      SequenceSelector<GameState> defendBehaviorSelector = new SequenceSelector<GameState>( false );
      // evaluate nodes
      IsOpponentAttacking evalOpponentIsAttacking = new IsOpponentAttacking();
      // Defence is considered only while the opponent attacks within 1.7, the same range
      // BlockAction checks again itself.
      OpponentInVicinity evalCloseToEnemy = new OpponentInVicinity(1.7f);
      // eventual action nodes
      SetBlockType setBlocktype = new SetBlockType( _config );

      // deciding node
      PrioritySelector<GameState> defendDecision = new PrioritySelector<GameState>(true); // reevaluate every frame

      // Holds the defend decision back by a random reaction delay so the block or evade does not
      // start on the same frame as the threat.
      Timer defendReactionTimer = new Timer(defendBehaviorSelector, defendDecision, _config.PreDefenseReactionTime );

      SequenceSelector<GameState> evadeDecision = new SequenceSelector<GameState>(false);
      CanIEvade evalCanIEvade = new CanIEvade();
      ChanceNode<GameState> defendEvadeChance = new ChanceNode<GameState>( _config.ChanceEvade);
      defendEvadeChance.DebugMessage = "Evade Chance";
      // Evading is tried before blocking because the priority selector takes the first child that
      // does not fail.
      EvadeAction evade = new EvadeAction(); // while this lock and success this node will keep beeing evaluated. (succes out of lock is gabage)
      evadeDecision.Add( evalCanIEvade );
      evadeDecision.Add( defendEvadeChance );
      evadeDecision.Add( evade );

      SequenceSelector<GameState> blockDecision = new SequenceSelector<GameState>(false);
      ChanceNode<GameState> defendBlockChance = new ChanceNode<GameState>( _config.ChanceBlock);
      defendBlockChance.DebugMessage = "Block Chance";          
      BlockAction blockAction = new BlockAction( _config );
      // After a block, idles for the post-block reaction time before this chain can succeed.
      Timer blockCooldown = new Timer(blockDecision, new DoNothingAction(), _config.PostBlockReactionTime  );
      blockDecision.Add( defendBlockChance );
      blockDecision.Add(blockAction);
      blockDecision.Add(blockCooldown);


      defendDecision.Add(evadeDecision);
      defendDecision.Add(blockDecision);
      // Last fallback: keeps the defend chain owning the lock so no other branch can claim it
      // while neither evade nor block was chosen.
      defendDecision.Add( new LockNode<GameState>( defendBehaviorSelector ) ); // this is like a wildcard node, lock node does not return definite result - but prevents other ndes from being locked


      defendBehaviorSelector.Add( evalOpponentIsAttacking);
      defendBehaviorSelector.Add( evalCloseToEnemy);
      defendBehaviorSelector.Add( setBlocktype );
      defendBehaviorSelector.Add( defendReactionTimer);

      return defendBehaviorSelector;
    }

    private Node<GameState> SetupAttackBehavior()
    {
      SequenceSelector<GameState> combatSelector = new SequenceSelector<GameState>( false );

      SetAttackType setAttackType = new SetAttackType( _config );
      AttackIsAffordable evalAttackIsAffordable = new AttackIsAffordable();

      // The attack chance is rolled only after the move type is set and the attack is affordable,
      // so a failed roll spends nothing.
      Node<GameState> evalAttackChance = this.PreChanceNode( _config.ChanceAttack, combatSelector, "Attack chance" );
      // if near player
      UntilSuccess<GameState>  closeDistance = new UntilSuccess<GameState>();
      PrioritySelector<GameState> closeEval = new PrioritySelector<GameState>(false); 
      OpponentInVicinity opponentIsClose = new OpponentInVicinity(1.3f);
      Inverter<GameState> notCloseToEnemy = new Inverter<GameState>( new MoveTowardsAction() );
      closeEval.Add(opponentIsClose);// success if too close= success
      closeEval.Add(notCloseToEnemy);

      closeDistance.Add(closeEval);

      SequenceSelector<GameState> attackSelection = new SequenceSelector<GameState>(false);

      // do fake attack
      SequenceSelector<GameState> fakeAttackBackupSelector = new SequenceSelector<GameState>(false);
      // The same 2.2 distance is used to test whether a backstep fits and to place the sweet-spot
      // point, so both stay in agreement.
      float backstepToMoveSweetspot = 2.2f;
      Node<GameState> evalFakeAttackChance = this.PreChanceNode( _config.ChanceFakeAttack, fakeAttackBackupSelector,"fake attack chance" );
      Node<GameState> evalFakeAttackPossible = this.EvalNode( new IsBackstepPossible( backstepToMoveSweetspot ), fakeAttackBackupSelector );
      SetSafeSweetspotPoint getFakeAttackTargetPoint = new SetSafeSweetspotPoint( backstepToMoveSweetspot );
      MoveToAction moveToFakeAttackTargetPoint = new MoveToAction();
      LockNode<GameState> skipSetupFakeAttack = new LockNode<GameState>( fakeAttackBackupSelector ); // We gravitate towards just trying low over moving forward and high when baitting backstep in succes, opponent should recognise this and create a pattern
      // Wrapped lock that always gives success, so a finished fake-attack chain never blocks the
      // real attack behind it.
      Inverter<GameState> alwaysSucceedFakeAttack = new Inverter<GameState>( new LockNode<GameState>( fakeAttackBackupSelector ) );

      fakeAttackBackupSelector.Add( evalFakeAttackChance );
      fakeAttackBackupSelector.Add( evalFakeAttackPossible );
      fakeAttackBackupSelector.Add( getFakeAttackTargetPoint );
      fakeAttackBackupSelector.Add( moveToFakeAttackTargetPoint );
      fakeAttackBackupSelector.Add( alwaysSucceedFakeAttack );

      // The whole fake-attack chain is inverted so that when its chance or backstep check fails,
      // the real attack still goes ahead.
      Inverter<GameState> alwaysSuccedFakeAttackBackupSelector = new Inverter<GameState>( fakeAttackBackupSelector );

      // close last bit distance in case fake attack was not possible
      UntilSuccess<GameState>  closeDistanceAfter = new UntilSuccess<GameState>();
      PrioritySelector<GameState> closeEvalAfter = new PrioritySelector<GameState>(false); 
      OpponentInVicinity opponentIsCloseAfter = new OpponentInVicinity(1.3f);
      Inverter<GameState> notCloseToEnemyAfter = new Inverter<GameState>( new MoveTowardsAction() );
      closeEvalAfter.Add(opponentIsCloseAfter);// success if too close= success
      closeEvalAfter.Add(notCloseToEnemyAfter);

      closeDistanceAfter.Add(closeEvalAfter);

      // deal damage, or move for more favorable angle
      SequenceSelector<GameState> attackAngleSelector = new SequenceSelector<GameState>(false);
      // For now do final attack if not destined to be late
      Node<GameState> evalFollowThroughAttackAngle = this.PreChanceNode( _config.ChanceFollowThroughAttack, combatSelector,"follow through attack chance" );
      IsAttackAllowed isCreationSetupAllowed = new IsAttackAllowed(_config.ChanceTechAttack, _config.CanTechAttack );
      AttackAction doCreationAttackAngle = new AttackAction(_config.CanTechAttack);
      // Idles for the post-attack reaction time, so a new combat decision is not started at once.
      Timer postAttack = new Timer( combatSelector, new DoNothingAction(), _config.PostAttackReactionTime);

      attackAngleSelector.Add( evalFollowThroughAttackAngle );
      attackAngleSelector.Add( isCreationSetupAllowed );
      attackAngleSelector.Add( doCreationAttackAngle );
      attackAngleSelector.Add( postAttack );

      attackSelection.Add(alwaysSuccedFakeAttackBackupSelector);
      attackSelection.Add(closeDistanceAfter);
      attackSelection.Add(attackAngleSelector);

      combatSelector.Add( setAttackType );
      combatSelector.Add( evalAttackIsAffordable );
      combatSelector.Add( evalAttackChance );
      combatSelector.Add( closeDistance );
      combatSelector.Add( attackSelection );

      return combatSelector;
    }

    private Node <GameState> SetupRandomMovement()
    {
      SequenceSelector<GameState> moveSelector = new SequenceSelector<GameState>( false ); // Non-lock -> we need this node to be evaluated every update
      // Random movement picks a point, walks to it, then waits a random time; the chance is rolled
      // only on entry.
      Node<GameState> evalRandomMovementChance = this.PreChanceNode( _config.ChanceRandomMovement, moveSelector, "random movement chance" );
      Timer idleTimer = new Timer( moveSelector, new DoNothingAction() , _config.RandomWaitTime);

      moveSelector.Add( evalRandomMovementChance );
      moveSelector.Add( new SetRandomGotoPoint() );
      moveSelector.Add( new MoveToAction() );
      moveSelector.Add( idleTimer );
      return moveSelector;
    }

    /// <summary>
    /// Lowest-priority fallback: waits a random time so the root always has something to run.
    /// </summary>
    private Node <GameState> SetupDoNothing()
    {
      SequenceSelector<GameState> idleSelector = new SequenceSelector<GameState>( false ); // Non-lock -> we need this node to be evaluated every update
      Timer idleTimer = new Timer( idleSelector, new DoNothingAction() , _config.RandomWaitTime);
      idleSelector.Add( idleTimer );
      return idleSelector;
    }

    // creates a node that allows node to be entered by chance and locks until fail / success is returned at end of chain
    // Selector provided as prameter is the node that buildes up the chain and therefore also decides how to lock it / control node to be leaved
    // If there already is a lock, always locked this node
    // if this node is locked, returns success
    private Node<GameState> PreChanceNode( Chance chance, Selector<GameState> lockParent, string debugMessage = null)
    {

      PrioritySelector<GameState> preChanceEvalChoice = new PrioritySelector<GameState>( false ); // no lock
      ChanceNode<GameState> evalChance = new ChanceNode<GameState>( chance);
      if (debugMessage != null)
        evalChance.DebugMessage = debugMessage;

      LockNode<GameState> parentLock = new LockNode<GameState>( lockParent); // if child deceides to lock - it will be this node
      Inverter<GameState> hasSucceeded = new Inverter<GameState>( parentLock ); // returns success when child is locked this way

      preChanceEvalChoice.Add( evalChance );
      preChanceEvalChoice.Add( hasSucceeded ); // chance node will try to do node= fail // Lock will evaluate as success

      return preChanceEvalChoice;
    }

    // converts a succes to a fail while a node is locked
    private Node<GameState> EvalNode( Node<GameState> evalNode, Selector<GameState> lockParent )
    {

      PrioritySelector<GameState> provideAlwaysLockedValue = new PrioritySelector<GameState>( false ); // no lock
      LockNode<GameState> parentLock = new LockNode<GameState>( lockParent ); // if child deceides to lock - it will be this node
      Inverter<GameState> provideAlwaysLockedValue2 = new Inverter<GameState>( parentLock ); // if this node is locked, false will be returned
      provideAlwaysLockedValue.Add( evalNode );
      provideAlwaysLockedValue.Add( provideAlwaysLockedValue2 ); // chance node will try to do node= fail // Lock will evaluate as success
      return provideAlwaysLockedValue;
    }

    private Node<GameState> SetupStaminaRecovery()
    {
      SequenceSelector<GameState> recoverStaminaBehavior = new SequenceSelector<GameState>(false);
      PrioritySelector<GameState> tooLittleStamina = new PrioritySelector<GameState>(false);
      OpponentHasStaminaAdvantage opponentHasAdvantage = new OpponentHasStaminaAdvantage(_config.MaximumStaminaAdvantage.Value);
      // Stamina is low when it is under the threshold; either this or the opponent's advantage is
      // enough to retreat.
      Inverter<GameState> staminaAmountThresholdExeeded = new Inverter<GameState>( new IHaveStamina( (int) _config.StaminaThreshold.Value ) );
      tooLittleStamina.Add( opponentHasAdvantage);
      tooLittleStamina.Add(staminaAmountThresholdExeeded);

      SetEscapeGotoPoint setTarget = new SetEscapeGotoPoint();
      SequenceSelector<GameState> gotoStateBackupSequence = new SequenceSelector<GameState>(false);
      // Fails once the fighter is cornered; until then the move is retried each frame, so the
      // target follows corner changes.
      Inverter<GameState> notCornered = new Inverter<GameState>(new IAmCornered ());
      MoveToAction gotoTargetAttempt = new MoveToAction ();

      //need to continously update when corner change occurs failures
      gotoStateBackupSequence.Add( notCornered );
      gotoStateBackupSequence.Add( gotoTargetAttempt );


      recoverStaminaBehavior.Add( tooLittleStamina );

      recoverStaminaBehavior.Add( setTarget );
      recoverStaminaBehavior.Add( gotoStateBackupSequence );

      return recoverStaminaBehavior;
    }

    // Global behavior root node
    private Node<GameState> SetupBehaviorTree()
    {
      PrioritySelector<GameState> root = new PrioritySelector<GameState>( false );

      // Being hit comes first; the next branch tests hit again together with clinch.
      root.Add( new IAmHit());

      PrioritySelector<GameState> combatProtection = new PrioritySelector<GameState>( false );
      IAmHit hitDetect = new IAmHit();
      IAmClinched clinchDetect = new IAmClinched();
      combatProtection.Add(hitDetect);
      combatProtection.Add(clinchDetect);

      root.Add( combatProtection );

      root.Add( SetupDefendBehavior() );
      root.Add( SetupFocusBehavior () );
      root.Add( SetupStaminaRecovery() );
      root.Add( SetupAttackBehavior() );
      root.Add( SetupRandomMovement() );
      root.Add( SetupDoNothing() );

      //Initilization behaviour initalises the tree linked list.
      triggerHandler.InitializeTriggers(root);

      return root;
    }

    //Class manages the triggered actions of the behavior tree.
    class TriggerHandler
    {
      LinkedList<Action<GameState>> triggers;

      public TriggerHandler()
      {
        triggers = new LinkedList<Action<GameState>>();
      }

      //Addition functions
      public void Add(Action<GameState> action)
      {
        triggers.AddLast(action);
      }

      /// <summary>
      /// Depth-first walk of the tree; each action instance is listed once even if reached twice.
      /// </summary>
      public void InitializeTriggers(Selector<GameState> behaviorTree)
      {
        Stack<object> stack = new Stack<object>();
        stack.Push(behaviorTree);

        while (stack.Count > 0)
        {
          var node = stack.Pop();

          if (node is Action<GameState>)
          {
            var action = node as Action<GameState>;
            if (!triggers.Contains(action))
              this.Add(action);
          }
          else if (node is ITreeIterable<GameState>)
          {
            var iter = node as ITreeIterable<GameState>;
            foreach (var i in iter.Nodes)
            {
              stack.Push(i);
            }
          }
        }
      }

      /// <summary>
      /// Clears last frame's fired flags before the tree runs again.
      /// </summary>
      public void Update(GameState state)
      {
        foreach (var action in triggers)
        {
          if (action.Triggered)
          {
            action.Clear();
          }
        }
      }

      //When triggered, perform AI accordingly to trigger name
      public WantAction CollectTrigger(BrainConfig config)
      {
        foreach (Action<GameState> action in triggers)
        {
          if (action.Triggered)
          {
            // Matching is by class name, so renaming an action class silently stops it being
            // reported.
            switch (action.GetType().Name)
            {

              case "BlockAction":
                return AIDataHelper.BlockType;
              case "MoveAwayAction":
                return WantAction.Backward;
              case "MoveTowardsAction":
                return WantAction.Forward;
              case "AttackAction":
                return AIDataHelper.AttackType;
              case "MoveToAction":
                if (action is MoveToAction)
                {
                  var moveAction = action as MoveToAction;
                  return moveAction.WantAction;
                } else
                {
                  return WantAction.DoNothing;
                }
              case "EvadeAction":
                return WantAction.Backward;
              case "ClinchAction":
                // A clinch is issued as a backward low attack.
                return WantAction.AttackBackwardLow;

            }
          }
        }
        return WantAction.DoNothing;
      }
    }

    public WantAction Think( GameState state )
    {
      triggerHandler.Update(state);
      var result = _root.Update( state );
      // A finished tree is reset so the next frame starts again from the top priority.
      if ( result == Result.Success || result == Result.Fail )
        _root.Reset();
      return triggerHandler.CollectTrigger(_config);
    }

   }  
}
