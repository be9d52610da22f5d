# Stand-in of the product's speech-to-text (stubs/Backend): the WAV on stdin, its words on stdout, by PyPI's
# pocketsphinx and the English model in its wheel. Every language, English or not, gets the English model.
# Exit code 2: the input is not a WAV recording.
import io
import sys
import wave

from pocketsphinx import Decoder

try:
    with wave.open(io.BytesIO(sys.stdin.buffer.read())) as recording:
        rate, frames = recording.getframerate(), recording.readframes(recording.getnframes())
except (wave.Error, EOFError):
    sys.exit(2)

decoder = Decoder(samprate=rate)
decoder.start_utt()
decoder.process_raw(frames, full_utt=True)
decoder.end_utt()
print(decoder.hyp().hypstr if decoder.hyp() else "")
