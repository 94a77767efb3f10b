// Some files use the framework without importing it (PuzzlePauseController, LoadingIndicator, GamePlayState).
global using UniFramework;
global using UniFramework.Generic;
global using UniFramework.Fsm;
