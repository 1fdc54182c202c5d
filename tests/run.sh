#!/usr/bin/env bash
# Builds both programs and runs the built .exe files under mono, as a user runs them, checking
# what each prints and writes. Ends on "N passed, N failed"; exits 1 when a check fails.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
for p in 001_filedialog/filedialog 002_strtofile/strtofile; do
  dotnet build "$root/$p.csproj" -nologo -v q >/dev/null || { echo "build of $p failed"; exit 1; }
done
fdexe=$root/001_filedialog/bin/Debug/net48/filedialog.exe
fd() { mono "$fdexe" "$@"; }
st() { mono "$root/002_strtofile/bin/Debug/net48/strtofile.exe" "$@"; }
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT; cd "$tmp"
pass=0; fail=0
# same NAME GOT WANT
same() {
  if [ "$2" = "$3" ]; then pass=$((pass + 1))
  else fail=$((fail + 1)); printf 'FAIL %s\n  want: %q\n  got:  %q\n' "$1" "$3" "$2"; fi
}
# A written file's content after the byte-order mark that Mono's Encoding.Default puts first.
body() { sed '1s/^\xef\xbb\xbf//' "$1"; }

# strtofile: only the first line of standard input replaces what OUT held.
echo "an older and much longer line" > line.txt
printf 'first\nsecond\n' | st line.txt > st.log; rc=$?
same "strtofile writes the first line" "$rc $(body line.txt)" "0 first"
st > st.log; rc=$?
same "strtofile without a path" "$rc $(cat st.log)" "1 错误：未提供文件路径。"
echo x | st missing/line.txt > st.log; rc=$?
same "strtofile into a missing folder" "$rc $(grep -c '^IO错误: ' st.log)" "1 1"
echo x | st "" > st.log 2>&1; rc=$?
same "strtofile with an empty path" "$rc $(grep -c '^未知错误: ' st.log)" "1 1"

# filedialog: bad arguments print an error, exit 1 and end on [Info]Exit.
fd -t disk -q s -o out.txt > fd.log; rc=$?
same "wrong -t gives the usage" "$rc $(head -1 fd.log) $(grep -c Usage fd.log) $(tail -1 fd.log)" \
  "1 [Error]Invalid_argument 1 [Info]Exit"
fd -t file -q s -s . -o missing/out.txt > fd.log; rc=$?
same "-o in a missing folder" "$rc $(tail -2 fd.log | tr '\n' ' ')" "1 [Error]Output_file_path_error [Info]Exit "
fd -t file -q s -s . > fd.log; rc=$?
same "no -o" "$rc $(tail -2 fd.log | tr '\n' ' ')" "1 [Error]Output_file_path_error [Info]Exit "

# Picking files and folders: xdotool answers the dialogs as the user, on a display of its own.
Xvfb -displayfd 1 -nolisten tcp > display 2>/dev/null & xvfb=$!
trap 'kill $xvfb; rm -rf "$tmp"' EXIT
for _ in $(seq 100); do [ -s display ] || sleep 0.1; done
export DISPLAY=:$(cat display)
mkdir -p pick; touch pick/a.txt "pick/b c.txt" pick/d.jpg
# answer TITLE TEXT KEY ARGS...: starts filedialog titled TITLE, waits for its window, types TEXT
# and presses KEY, then waits for the program; its output is in fd.log, its code in rc.
answer() {
  local title=$1 text=$2 key=$3; shift 3
  timeout 60 mono "$fdexe" "$@" -i "$title" > fd.log 2>/dev/null &
  local pid=$!
  timeout 30 xdotool search --sync --name "$title" > /dev/null; sleep 1
  [ -z "$text" ] || xdotool type "$text"; xdotool key "$key"
  wait $pid; rc=$?
}
answer PickFiles '"a.txt" "b c.txt"' Return -t file -q m -f "[txt]" -s pick -o files.txt
same "pick two files" "$rc $(body files.txt) $(grep -c Special_character_found fd.log) $(tail -2 fd.log | tr '\n' ' ')" \
  "0 $tmp/pick/a.txt/$tmp/pick/b c.txt"$'\r'" 1 [Number]2 [Info]Exit "
answer PickFolder '' Return -t folder -q s -s pick -o folder.txt
same "pick a folder" "$rc $(body folder.txt) $(tail -2 fd.log | tr '\n' ' ')" "0 $tmp/pick"$'\r'" [Number]1 [Info]Exit "
answer CancelFolder '' Escape -t folder -q s -s pick -o cancelled.txt
same "cancel the folder dialog" "$rc $([ -e cancelled.txt ] || echo no-file) $(tail -2 fd.log | tr '\n' ' ')" \
  "1 no-file [Error]Nothing_is_selected [Info]Exit "

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
