#!/usr/bin/env bash
# Wins level 1 through the start: taps and releases, then the complete panel.
cd "$(dirname "$0")/.." && dotnet run --project examples/Play -- 1 "${1:-$(mktemp -d)}" <<EOF
frames 110
down
frames 45
up
frames 5
down
frames 45
up
frames 5
down
frames 45
up
frames 5
down
frames 45
up
frames 5
down
frames 45
up
frames 5
down
frames 45
up
frames 5
down
frames 45
up
frames 150
show Canvas/LevelComplete
click Canvas/LevelComplete/Next
quit
EOF
