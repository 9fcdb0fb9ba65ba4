#!/usr/bin/env bash
# Writes the example's silent placeholder XACT banks (commit the output): every cue that the code
# or the content plays must be listed here, because SoundBank.GetCue throws on an unknown name.
set -euo pipefail
cd "$(dirname "$0")"
XACTGEN="${XACTGEN:-../../../../shared/tools/xactgen.py}"
# DrunkSoundManager's banks (Lang.ContentSound*).
python3 "$XACTGEN" --xgs DrunkSound.xgs --xwb DrunkSound.xwb --xsb DrunkSound.xsb --wavebank-name DrunkSound \
  --categories Music \
  --cues "MenuMusic=Music,LevelMusic=Music,LeftUpButtonClicked,ConfirmSelection,Menu/Whoosh,1_clickoght,KalError,Menu/ValueSpin,Menu/MenuSelect,Menu/MenuBacktoStart,Menu/PadNavigation,back_to_item,buy_game,item_move,SlideSound,Menu\\MenuSelect,Menu\\MenuBack,FrameSound"
# Audio3D.AudioHandler's banks.
python3 "$XACTGEN" --xgs withoutspaces.xgs --xwb soundeffects.xwb --xsb selections.xsb --wavebank-name soundeffects \
  --categories Music --cues "Emitter"
