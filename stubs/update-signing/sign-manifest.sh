#!/usr/bin/env bash
# Stand-in for the maker's release signing: signs an update manifest with the stand-in private
# key beside this script (its public half is SyneRexUpdates/UpdatePublicKey.pem).
# Writes base64 RSA-SHA256 (PKCS#1 v1.5) over the manifest's exact bytes to MANIFEST.sig.
# Usage: sign-manifest.sh MANIFEST [SIGNATURE]
set -euo pipefail
key="$(dirname "$0")/update-private-key.pem"
openssl dgst -sha256 -sign "$key" "$1" | base64 -w0 > "${2:-$1.sig}"
